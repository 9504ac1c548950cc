using System;

namespace tattva2.csv
{
    /// <summary>
    /// How CsvObject cleans each field before conversion; WhiteSpace runs before MaxLength.
    /// </summary>
    [Flags]
    public enum Trimming
    {
        WhiteSpace = 1,
        MaxLength = 2
    }

    public enum CsvErrorCode
    {
        Unknown,
        StreamReader
    }

    /// <summary>
    /// Reads CSV fields and records from a stream.
    /// </summary>
    public interface iCsvStreamReader
    {
        string ReadField();

        string[] ReadRecord();

        bool MoreRecords { get; }
    }

    /// <summary>
    /// Writes CSV fields and records to a stream.
    /// </summary>
    public interface iCsvStreamWriter
    {
        void WriteField(string pField);

        void WriteRecord(string[] pRecord);
    }
}
