// Stand-in for the host program's file assembly (KernFileIO): the host is not to be had.
// It reads and writes a real stream, one string a line.
using System;
using System.IO;
using System.Text;

namespace KernFileIO
{
    public class KernFileIO : IDisposable
    {
        private readonly Stream m_stream;
        private StreamReader m_reader;
        private StreamWriter m_writer;

        public KernFileIO(Stream stream)
        {
            m_stream = stream;
        }

        public void WriteString(string value)
        {
            if (m_writer == null) m_writer = new StreamWriter(m_stream, new UTF8Encoding(false), 1024, true);
            m_writer.WriteLine(value);
            m_writer.Flush();
        }

        /// <summary>Throws EndOfStreamException when no line is left.</summary>
        public void LoadStringW(ref string value)
        {
            if (m_reader == null) m_reader = new StreamReader(m_stream, Encoding.UTF8, false, 1024, true);
            value = m_reader.ReadLine() ?? throw new EndOfStreamException();
        }

        public void Dispose()
        {
            m_writer?.Dispose();
            m_reader?.Dispose();
            m_stream.Dispose();
        }
    }
}
