/*
 * Contract CsvSerializer uses for mapping; in CsvObject a null set name selects the default
 * values, any other name a set declared through CsvValueAttribute.Set.
 */
using System;

namespace tattva2.csv
{
    /// <summary>
    /// Converts objects to/from CSV format.
    /// </summary>
    public interface iCsvObject<T>
    {
        CsvValue[] Values { get; }

        T NewCsvObject(String[] pRecord, iCsvConfig pConfig);

        T NewCsvObject(String[] pRecord, String pSet, iCsvConfig pConfig);

        /// <summary>
        /// Reports mapping progress through pRecsParsed for error reporting.
        /// </summary>
        void NewCsvObject(String[] pRecord, String pSet, iCsvConfig pConfig, out T pObj, ref int pRecsParsed);

        String[] NewCsvRecord(T pObj);

        String[] NewCsvRecord(T pObj, String pSet);

        String[] Headers();

        String[] Headers(String pSet);
    }
}
