using System;
using System.IO;

namespace Communicator2
{
	/// <summary>
	/// A converter between binary data and readable text documents.
	/// 
	/// Inspired by xml base64 encoding: each output ascii character is responsible for
	/// six bits of input.
	/// 
	/// The 64 values are mapped to 26 upper case alpha, 26 lower case alpha, 10
	/// digits 0 - 9, a space and an underscore, so the output never needs
	/// escaping inside an xml document.
	/// </summary>
	public class MeMeEncode
	{
		/// <summary>
		/// Expects a value in 0 - 63; the subtractions step through the letter, lowercase and digit
		/// ranges in the same order decode uses.
		/// </summary>
		private static char encode(char sixBit) {
			// 0 - 25: 'A' - 'Z', 26 - 51: 'a' - 'z', 52 - 61: '0' - '9',
			// 62: ' ', everything else: '_'
			if (sixBit < 26) return (char) ('A' + sixBit);
			sixBit = (char) (sixBit - 26);
			if (sixBit < 26) return (char) ('a' + sixBit);
			sixBit = (char) (sixBit - 26);
			if (sixBit < 10) return (char) ('0' + sixBit);
			sixBit = (char) (sixBit - 10);
			if (sixBit == 0) return ' ';
			return '_';
		}

		private static byte decode(char asciiChar) {
			// see encode function
			int offset = 0;
			if ('A' <= asciiChar && asciiChar <= 'Z') return (byte) (offset + asciiChar - 'A');
			offset += 26;
			if ('a' <= asciiChar && asciiChar <= 'z') return (byte) (offset + asciiChar - 'a');
			offset += 26;
			if ('0' <= asciiChar && asciiChar <= '9') return (byte) (offset + asciiChar - '0');
			offset += 10;
			if (asciiChar == ' ') return (byte) offset;
			offset++;
			if (asciiChar == '_') return (byte) offset;
			throw new Exception("illegal code char, document corrupt");
		}

		/// <summary>
		/// Converts a binary input stream to characters that fit into an text/xml
		/// document. The plain text output stream can be read back into a binary
		/// stream by the companion method <see cref="decode"/>.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="writer"></param>
		public static void encode(Stream reader, TextWriter writer) {
			// Bits are packed least significant first: each byte is shifted above the bits still
			// pending, and the low six bits are emitted first.
			byte[] buffer = new byte[4096];
			uint accumulator = 0;
			int bitsLeft = 0;
			while (true) {
				int bytesRead = reader.Read(buffer, 0, buffer.Length);
				if (bytesRead == 0) break;
				for (int i = 0; i < bytesRead; ++i) {
					accumulator |= (uint) buffer[i] << bitsLeft;
					bitsLeft += 8;
					// At most 12 bits are pending here (4 left over plus 8 new), so the
					// accumulator never overflows.
					while (bitsLeft >= 6) {
						writer.Write(encode((char) (accumulator & 0x3f)));
						accumulator >>= 6;
						bitsLeft -= 6;
					}
				}
			}
			// Leftover 2 or 4 bits become one last character with zero high bits. Example: a
			// single byte 0xFF gives 63 ('_'), then the remaining 3.
			if (bitsLeft > 0) writer.Write(encode((char) accumulator));
		}

		/// <summary>
		/// Converts an encoded text input back into a binary stream. The text
		/// input must have been written by the companion method <see cref="encode"/>.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="writer"></param>
		public static void decode(TextReader reader, Stream writer) {
			uint accu = 0;
			int bitsLeft = 0;
			// Bytes are written one at a time through this one-element buffer.
			byte[] outputBuffer = new byte[1];
			while (true) {
				// Every character must come from the code alphabet, including line breaks, because
				// decode throws on anything else.
				int codeChar = reader.Read();
				if (codeChar == -1) break;
				uint code = decode((char) codeChar);
				accu |= code << bitsLeft;
				bitsLeft += 6;
				// One six-bit code adds at most one full byte, so a single if is enough. Trailing
				// bits under 8 are padding from encode and are dropped.
				if (bitsLeft >= 8) {
					outputBuffer[0] = (byte) (accu & 0xFF);
					writer.Write(outputBuffer, 0, 1);
					accu >>= 8;
					bitsLeft -= 8;
				}
			}
		}

	}
}
