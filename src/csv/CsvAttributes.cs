using System;

namespace tattva2.csv
{
    /// <summary>
    /// Base attribute class used for CSV-related behavior.
    /// </summary>
    public abstract class CsvBaseAttribute : TattvaAttribute
    {
        protected CsvBaseAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Attribute for defining basic CSV data on a class and its members.
    /// </summary>
    /// <seealso cref="CsvSerializer"/>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class CsvAttribute : CsvBaseAttribute
    {
        /// <summary>
        /// On a class, every public field and property becomes a column unless marked CsvIgnore;
        /// without it, only members carrying CsvValue are used.
        /// </summary>
        public CsvAttribute()
            : base()
        {
        }
    }

    /// <summary>
    /// Attribute for defining sets of fields in a class, and for overriding certain automatic behaviors.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class CsvValueAttribute : CsvBaseAttribute
    {
        public CsvValueAttribute()
            : this(cDefaultIndex)
        {
        }

        /// <summary>
        /// Any negative index means unordered: the member keeps discovery order among the other
        /// unindexed members.
        /// </summary>
        internal const int cDefaultIndex = -1;

        private int mIndex = cDefaultIndex;
        /// <summary>
        /// A non-negative index is the insert position once unindexed members are listed; one past
        /// the end or beyond simply appends.
        /// </summary>
        public int Index
        {
            get { return mIndex; }
        }

        private String mFormat = null;
        public String Format
        {
            get { return mFormat; }
            set { mFormat = value; }
        }

        private String mHeader = null;
        public String Header
        {
            get { return mHeader; }
            set { mHeader = value; }
        }

        /// <summary>
        /// Null puts the column in the default set. AllowMultiple lets one member join several
        /// sets, each with its own index and header.
        /// </summary>
        private String mSet = null;
        public String Set
        {
            get { return mSet; }
            set { mSet = value; }
        }

        public CsvValueAttribute(int pFieldIndex)
            : base()
        {
            mIndex = pFieldIndex;
        }
    }

    /// <summary>
    /// Only honoured when the class carries CsvAttribute; otherwise members are opt-in anyway.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class CsvIgnoreAttribute : CsvBaseAttribute
    {
        public CsvIgnoreAttribute()
            : base()
        {
        }
    }
}
