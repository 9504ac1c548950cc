namespace tattva2.csv
{
	/// <summary>
	/// Provides all the configurable options for CSV-compliant serialization/deserialization.
	/// </summary>
	public interface iCsvConfig
	{
        /// <summary>
        /// Separates fields within a record.
        /// </summary>
        string FieldSeparator
        {
            get;
            set;
        }

        /// <summary>
        /// Separates records from each other.
        /// </summary>
        string RecordSeparator
        {
            get;
            set;
        }

        /// <summary>
        ///  Encloses a field value that may include the field separator.
        /// </summary>
        string FieldEncloser
        {
            // Empty means fields are not enclosed; CsvConfig stores a null encloser as empty.
            get;
            set;
        }

        /// <summary>
        /// Whether or not to include a record with field names, as the first record.
        /// </summary>
        bool HeaderRow
        {
            get;
            set;
        }

        /// <summary>
        /// Flag set: WhiteSpace trims each field and MaxLength cuts it to DataAttribute.Length
        /// before conversion when reading.
        /// </summary>
        Trimming Trimming
        {
            get;
            set;
        }
	}
}
