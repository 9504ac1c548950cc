/*
 * Maps a target type to a function that turns CSV text, plus an optional format string, into a
 * boxed value; the static constructor registers DateTime, double, float and the three integer
 * widths.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace tattva2.csv
{
    public static class CsvFormatting
    {
        public delegate Object Parser(String pValue, String pFormat);

        /// <summary>
        /// Public and mutable, so callers may register or replace the parser for any type.
        /// </summary>
        public static Dictionary<Type, Parser> Parsers;

        static CsvFormatting()
		{
			CsvFormatting.Parsers = new Dictionary<Type, Parser>();

			CsvFormatting.Parsers[typeof(DateTime)] = new Parser(CsvFormatting.ParseDateTime);
			CsvFormatting.Parsers[typeof(double)] = new Parser(CsvFormatting.ParseDouble);
			CsvFormatting.Parsers[typeof(float)] = new Parser(CsvFormatting.ParseFloat);
			CsvFormatting.Parsers[typeof(Int32)] = new Parser(CsvFormatting.ParseInt32);
			CsvFormatting.Parsers[typeof(Int16)] = new Parser(CsvFormatting.ParseInt16);
			CsvFormatting.Parsers[typeof(Int64)] = new Parser(CsvFormatting.ParseInt64);
        }

        /// <summary>
        /// Text without content yields DateTime.MinValue; otherwise the text must match pFormat
        /// exactly under the current thread's culture.
        /// </summary>
        private static object ParseDateTime(string pValue, string pFormat)
        {
			return UtilsString.StringHasContent(pValue) ? DateTime.ParseExact(pValue, pFormat, Thread.CurrentThread.CurrentCulture.DateTimeFormat) : DateTime.MinValue;
        }

        /// <summary>
        /// The numeric parsers ignore pFormat and read the text with the current culture, so "1,5"
        /// gives 1.5 where the comma is the decimal mark.
        /// </summary>
        private static object ParseDouble(string pValue, string pFormat)
        {
			return Double.Parse(pValue, Thread.CurrentThread.CurrentCulture.NumberFormat);
        }

        private static object ParseFloat(string pValue, string pFormat)
        {
			return Single.Parse(pValue, Thread.CurrentThread.CurrentCulture.NumberFormat);
        }

        private static object ParseInt32(string pValue, string pFormat)
        {
			return Int32.Parse(pValue, Thread.CurrentThread.CurrentCulture.NumberFormat);
        }

        private static object ParseInt16(string pValue, string pFormat)
        {
			return Int16.Parse(pValue, Thread.CurrentThread.CurrentCulture.NumberFormat);
        }

        private static object ParseInt64(string pValue, string pFormat)
        {
			return Int64.Parse(pValue, Thread.CurrentThread.CurrentCulture.NumberFormat);
        }
    }
}
