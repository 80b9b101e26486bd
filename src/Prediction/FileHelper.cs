/*
 * Provides static file helpers for text corpora: comparing or copying byte ranges, copying a range
 * of lines, and writing a file's lines out in a seeded random order. RandomizeLines holds every
 * line it reads in memory as a length-prefixed gzip block made by CompressString, and reads it
 * back with DecompressToString. Those two methods must therefore agree on the same layout. Each
 * method opens its own streams from the paths it is given, and no state is kept between calls.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Text;

namespace PelteMex.Prediction
	{
	//=============================================================
	//  Class FileHelper
	//=============================================================
	public static class FileHelper
		{
		//-----------------------------------------------------------
		//	Function CompareBytes
		//-----------------------------------------------------------
		//===========================================================
		public static bool CompareBytes(string path1, string path2, int byteOffset, int byteLimit)
			{
			// Both files are read in step from the same offset, so a reported mismatch index
			// counts from byteOffset and not from the file start.
			FileStream input1 = File.OpenRead(path1);
			FileStream input2 = File.OpenRead(path2);
			if (byteOffset > 0) { input1.Seek(byteOffset, SeekOrigin.Begin); input2.Seek(byteOffset, SeekOrigin.Begin); }
			// Zero means compare everything. The two clamps below then cut the limit to whichever
			// file has fewer bytes left. For example, offset 100 with files of 150 and 180 bytes
			// gives a limit of 50. Because of this, a shorter file whose bytes all equal the
			// longer file's prefix still returns true.
			if (byteLimit == 0) byteLimit = 2000000000;
			if (byteLimit > input1.Length - byteOffset) byteLimit = (int)input1.Length - byteOffset;
			if (byteLimit > input2.Length - byteOffset) byteLimit = (int)input2.Length - byteOffset;
			for (int i = 0; i < byteLimit; i++)
				{
				int b1 = input1.ReadByte();
				int b2 = input2.ReadByte();
				if (b1 != b2) { Console.WriteLine("Mismatch at {0} bytes", i); return false; }
				}
			Console.WriteLine("Match through {0} bytes", byteLimit);
			return true;
			}

		//-----------------------------------------------------------
		//	Function CopyBytes
		//-----------------------------------------------------------
		//===========================================================
		public static void CopyBytes(string inputPath, string outputPath, int byteOffset, int byteLimit)
			{
			// Copies exactly byteLimit bytes starting at byteOffset, one byte per Read and Write
			// call. File.Create replaces any existing output file.
			byte[] buffer = new byte[2];
			FileStream input = File.OpenRead(inputPath);
			FileStream output = File.Create(outputPath);
			if (byteOffset > 0) input.Seek(byteOffset, SeekOrigin.Begin);
			for (int i = 0; i < byteLimit; i++) { input.Read(buffer, 0, 1); output.Write(buffer, 0, 1); }
			input.Close(); 
			output.Close();
			}

		//-----------------------------------------------------------
		//	Function CopyLines
		//-----------------------------------------------------------
		//===========================================================
		public static void CopyLines(string inputPath, string outputPath, int lineOffset, int lineLimit)
			{
			string line = null;
			int lineCount;
			StreamReader reader = new StreamReader(inputPath, Encoding.UTF8);
			StreamWriter writer = new StreamWriter(outputPath);
			// The first loop only discards lines to skip lineOffset of them. The second writes up
			// to lineLimit lines. Both loops stop early at end of file, so a short input simply
			// yields fewer lines.
			for (lineCount = 0; lineCount < lineOffset && (line = reader.ReadLine()) != null; lineCount++) { }
			for (lineCount = 0; lineCount < lineLimit && (line = reader.ReadLine()) != null; lineCount++) writer.WriteLine(line);
			reader.Close();
			writer.Close();
			}

		//-----------------------------------------------------------
		//	Function CopyLines
		//-----------------------------------------------------------
		//===========================================================
		public static void CopyLines(string inputPath, string outputPath, int lineLimit)
			{
			// Copies from the first line onward.
			CopyLines(inputPath, outputPath, 0, lineLimit);
			}

		//-----------------------------------------------------------
		//	Function RandomizeLines
		//-----------------------------------------------------------
		//===========================================================
		public static void RandomizeLines(string inputPath, string outputPath, int seed, int sentenceLimit)
			{
			// Zero means no limit; the list below grows only as lines are read.
			if (sentenceLimit == 0) sentenceLimit = 2000000000;
			// The reader is opened before the output path is worked out, so a missing input file
			// fails first.
			string text;
			StreamReader reader = new StreamReader(inputPath, Encoding.UTF8);
			if (outputPath == null || outputPath.Length == 0)
				{
				// With no output path, the name is derived by replacing every ".xtk" in the input
				// path with ".rnd". For example, "data.xtk" becomes "data.rnd". A path without
				// ".xtk" raises an exception instead.
				if (inputPath.Contains(".xtk") == false) throw new Exception("No output path specified");
				outputPath = inputPath.Replace(".xtk", ".rnd");
				}
			StreamWriter writer = new StreamWriter(outputPath);
			List<byte[]> sentenceArray = new List<byte[]>();
			int sentenceCount = 0;
			while (sentenceCount < sentenceLimit && (text = reader.ReadLine()) != null)
				{
				// Each line is kept compressed and decoded straight away as a check. If the round
				// trip does not give back the same text, an exception naming the line stops the
				// run before anything is written.
				sentenceArray.Add(CompressString(text));
				string text2 = DecompressToString(sentenceArray[sentenceCount]);
				if (String.Compare(text, text2) != 0) throw new Exception("Trouble with " + text);
				sentenceCount++;
				}
			var random = new Random(seed);
			// Picks a random slot among the sentenceCount lines still unwritten, writes it, then
			// moves the last unwritten line into that slot. This way every line is written exactly
			// once. For example, with [A,B,C], Next(3)=0 writes A and leaves [C,B]; then Next(2)=1
			// writes B, and C comes last. The same seed always gives the same order.
			for (;sentenceCount > 0; sentenceCount--)
				{
				int index = random.Next(sentenceCount);
				writer.WriteLine(DecompressToString(sentenceArray[index]));
				sentenceArray[index] = sentenceArray[sentenceCount -1];
				}
			reader.Close();
			writer.Close();
			}

		//-----------------------------------------------------------
		//	Function CompressString
		//-----------------------------------------------------------
		//===========================================================
		public static byte[] CompressString(string text)
			{
			byte[] buffer = Encoding.UTF8.GetBytes(text);
			var memoryStream = new MemoryStream();
			// The leaveOpen argument keeps memoryStream usable after the gzip stream is disposed.
			// Disposing flushes the final compressed bytes, so the stream has to be closed before
			// it is read back below.
			using (var compStream = new GZipStream(memoryStream, CompressionMode.Compress, true)) compStream.Write(buffer, 0, buffer.Length);
			memoryStream.Position = 0;

			var buffer2 = new byte[memoryStream.Length];
			memoryStream.Read(buffer2, 0, buffer2.Length);

			// Layout: 4 bytes holding the UTF-8 byte length of the uncompressed text, in
			// BitConverter's native byte order, followed by the gzip data. For "abc" the prefix
			// holds 3.
			var buffer3 = new byte[buffer2.Length + 4];
			Buffer.BlockCopy(buffer2, 0, buffer3, 4, buffer2.Length);
			Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, buffer3, 0, 4);
			return buffer3;
			}

		//-----------------------------------------------------------
		//	Function DecompressToString
		//-----------------------------------------------------------
		//===========================================================
		public static string DecompressToString(byte[] gzBuffer)
			{
			using (var memoryStream = new MemoryStream())
				{
				// The stored length from the first four bytes sizes the output buffer. Only the
				// gzip part after the prefix is copied into the stream.
				int dataLength = BitConverter.ToInt32(gzBuffer, 0);
				memoryStream.Write(gzBuffer, 4, gzBuffer.Length - 4);
				var buffer = new byte[dataLength];

				// Writing left the position at the end of the data, so it is rewound before
				// decompressing.
				memoryStream.Position = 0;
				using (var decompressionStream = new GZipStream(memoryStream, CompressionMode.Decompress))
					decompressionStream.Read(buffer, 0, buffer.Length);

				return Encoding.UTF8.GetString(buffer);
				}
			}
		}
	}
