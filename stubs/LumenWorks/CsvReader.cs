// Stand-in for the LumenWorks CSV reader (its CsvReader and MalformedCsvException are not vendored):
// own code with the members AssetManager calls; reads plain and "quoted" comma-separated fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
	public class MalformedCsvException : Exception
	{
		public MalformedCsvException(string message) : base(message) {}
	}

	public class CsvReader : IDisposable
	{
		private TextReader _reader;
		private string[] _headers;
		private List<string> _fields;
		private int _line;

		public CsvReader(TextReader reader, bool hasHeaders)
		{
			_reader = reader;
			if (hasHeaders)
			{
				var first = ReadRecord();
				_headers = first == null ? new string[0] : first.ToArray();
			}
		}

		public int FieldCount
		{
			get { return _headers != null ? _headers.Length : _fields == null ? 0 : _fields.Count; }
		}

		public string[] GetFieldHeaders()
		{
			return _headers ?? new string[0];
		}

		public bool ReadNextRecord()
		{
			_fields = ReadRecord();
			return _fields != null;
		}

		public string this[int field]
		{
			get
			{
				if (_fields == null || field < 0 || field >= _fields.Count)
					throw new ArgumentOutOfRangeException("field");
				return _fields[field];
			}
		}

		// Reads one record; a quoted field may hold commas, doubled quotes and line breaks.
		private List<string> ReadRecord()
		{
			// Empty lines and lines that start with '#' are read as records here. LumenWorks skips
			// both by default, and by default it also trims spaces around unquoted fields, which
			// this stub keeps.
			string line = _reader.ReadLine();
			if (line == null)
				return null;
			_line++;
			var fields = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; ; i++)
			{
				if (i == line.Length)
				{
					if (!quoted)
						break;
					line = _reader.ReadLine();
					if (line == null)
						throw new MalformedCsvException("unclosed quote at line " + _line);
					_line++;
					field.Append('\n');
					i = -1;
					continue;
				}
				char c = line[i];
				if (quoted)
				{
					if (c != '"')
						field.Append(c);
					else if (i + 1 < line.Length && line[i + 1] == '"')
						field.Append(line[++i]);
					else
						quoted = false;
				}
				else if (c == '"' && field.Length == 0)
					quoted = true;
				else if (c == ',')
				{
					fields.Add(field.ToString());
					field.Length = 0;
				}
				else
					field.Append(c);
			}
			fields.Add(field.ToString());
			return fields;
		}

		public void Dispose()
		{
			if (_reader != null)
				_reader.Dispose();
			_reader = null;
		}
	}
}
