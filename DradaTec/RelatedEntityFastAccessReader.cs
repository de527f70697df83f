/*
 * Reads and writes a gzip-compressed UTF-8 text form of related entities, one line per entity with
 * five tab-separated fields: first, last, suffix, address and object id. writeFastAccessStream
 * drains another RelatedEntityReader into this form, escaping tab, newline, carriage return and
 * backslash, and the reader side parses lines back and undoes the escapes. getEntity reads the
 * first line lazily, nextEntity advances, and a null entity marks the end.
 */
using System;
using System.IO;
using System.Text;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using AnyModalCds;
using DradeRo;

namespace DradaTec
{
	public class RelatedEntityFastAccessReader : RelatedEntityReader
	{
		private TextReader reader_;
		private RelatedEntityFields currentEntity_ = null;
		
		public RelatedEntityFastAccessReader(Stream inputStream)
		{
			reader_ = new StreamReader(new GZipInputStream(inputStream), Encoding.UTF8);
		}
		
		public RelatedEntityFields getEntity()
		{
			// Null also stands for end of stream, so after the end each getEntity call tries
			// another read, which again yields null.
			if (currentEntity_ == null)
			{
				nextEntity();
			}
			return currentEntity_;
		}
		
		public void nextEntity()
		{
			currentEntity_ = readNextLine(reader_);
		}
		
		public void close()
		{
			reader_.Close();
		}
		
		public static void writeFastAccessStream(Stream outputStream, RelatedEntityReader entityReader)
		{
			// Disposing the writer flushes it and closes the gzip stream, which completes the
			// compressed data; the loop stops at the first null entity.
			using (TextWriter writer = new StreamWriter(new GZipOutputStream(outputStream), Encoding.UTF8))
			{
				while (true)
				{
					RelatedEntityFields fields = entityReader.getEntity();
					if (fields == null) break;
					writeNextLine(writer, fields);
					entityReader.nextEntity();
				}
			}
		}
		
		private static void writeNextLine(TextWriter writer, RelatedEntityFields fields)
		{
			writeWithoutTabAndLinefeed(writer, fields.First);
			writer.Write('\t');
			writeWithoutTabAndLinefeed(writer, fields.Last);
			writer.Write('\t');
			writeWithoutTabAndLinefeed(writer, fields.Suffix);
			writer.Write('\t');
			writeWithoutTabAndLinefeed(writer, fields.address);
			writer.Write('\t');
			writeWithoutTabAndLinefeed(writer, fields.objectId);
			writer.Write('\n');
		}

	  /**
	   * @return null when eos.
	   */
	  private static RelatedEntityFields readNextLine(TextReader reader)
	  {
			// Peek returning -1 means no further line, which is the only end reported as null
			// rather than as partial fields.
			if (reader.Peek() == -1) { return null; }
			RelatedEntityFields result = new RelatedEntityFields();
			result.First = readWithoutTabAndLinefeed(reader, '\t');
			result.Last = readWithoutTabAndLinefeed(reader, '\t');
			result.Suffix = readWithoutTabAndLinefeed(reader, '\t');
			result.address = readWithoutTabAndLinefeed(reader, '\t');
			// The last field stops at '\n', so every line, including the final one, needs its
			// terminating linefeed.
			result.objectId = readWithoutTabAndLinefeed(reader, '\n');
			return result;
	  }

		private static void writeWithoutTabAndLinefeed(TextWriter writer, string text)
		{
			// A null field is written as nothing, so it reads back as an empty string, not null.
			if (text == null) { return; }
			StringReader reader = new StringReader(text);
			while (true)
			{
				int ti = reader.Read();
				if (ti == -1)
				{ // eos
					return;
				}
				char c = (char)ti;
				// For example the text a<tab>b is written as the four characters a, backslash, t,
				// b, so the field separators stay unambiguous.
				if (c == '\n'){
					writer.Write("\\n");
				}else if (c == '\t'){
					writer.Write("\\t");
				}else if (c == '\r'){
					writer.Write("\\r");
				}else if (c == '\\'){
					writer.Write("\\\\");
				}else{
					writer.Write(c);
				}
			}
	  }

	  /** Backslashes are handled as quoting mechanisms. stopChar is always untouched
	   *  even if preceded by a backslash. This reader understands all quotes found
	   *  in ordinary csharp-string-literals. 
	   *  Returns null when the input is empty.
	   *  */
		private static string readWithoutTabAndLinefeed(TextReader reader, char stopChar)
		{
	    StringWriter writer = new StringWriter();
			while (true)
			{
				int ti = reader.Read();
				if (ti == -1)
				{ // only OK right at the beginning of a line.
					// End of stream mid-field returns null and drops the partial text, so a
					// truncated last line gives null for that field and the following ones.
					return null;
				}
				char c = (char)ti;
				if (c == stopChar) break;
				// Only the four escapes produced by writeWithoutTabAndLinefeed are accepted; any
				// other character after a backslash throws.
				if (c == '\\')
				{
					ti = reader.Read();
					if (ti == -1)
					{
	 					throw new Exception("unexpected eos after \\");
					}
					c = (char)ti;
					if (c == '\\'){
						writer.Write('\\');
					}else if (c == 'n'){
						writer.Write('\n');
					}else if (c == 'r'){
						writer.Write('\r');
					}else if (c == 't'){
						writer.Write('\t');
					}else{
						throw new Exception("unexpected token after \\");
					}
				}else{
					writer.Write(c);
				}
			}
			return writer.ToString();
	  }
	}
}
