/*
 * Holds trigram data and four doubles read from a binary file, plus a word history for the current
 * sentence. Load reads the file and remembers its name. Save writes back to that same name, so it
 * relies on an earlier successful Load. AddWord and ResetSentence maintain the sentence history.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Charity;
using PelteMex.Prediction;
using PelteMex.Core;


namespace PelteMex.LWData
{
	internal class PredictionEngine
	{
		const string fileId = "Predicto";
		const string versionId = "V1.0";
		TrigramManager trigrams;
		bool onlyPredictSymbols;
		string filename;
		double q1;
		double q2;
		double q3;
		double q4;
		bool noRepeatPreds;
		LinkedList<string> curSentence;

		public bool OnlyPredictSymbols
		{
			get { return onlyPredictSymbols; }
			set { onlyPredictSymbols = value; }
		}

		public bool NoRepeatPreds
		{
			get { return noRepeatPreds; }
			set { noRepeatPreds = value; }
		}

		public PredictionEngine()
		{
		}

		public void Load(string fname)
		{
			if (!File.Exists(fname))
				throw new ArgumentException("Trigram file not found.");

			try
			{
				// File layout: four doubles, an Int32 trigram count, then the data that
				// TrigramManager reads itself. Save writes in the same order.
				FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
				BinaryReader br = new BinaryReader(fs);
				q1 = br.ReadDouble();
				q2 = br.ReadDouble();
				q3 = br.ReadDouble();
				q4 = br.ReadDouble();

				int count = br.ReadInt32();
				trigrams = new TrigramManager(count);
				trigrams.Load(br);
				br.Close();
				fs.Close();
				filename = fname;
			}
			catch (IOException)
			{
				// On an IOException while reading, trigrams is set to null and the exception is
				// not passed on.
				trigrams = null;
			}
		}

		public void Save()
		{
			try
			{
				// Writes everything to a .tmp file beside the target first. Only after the full
				// write succeeds is it copied over the target and deleted.
				string tmpName = filename + ".tmp";
				FileStream fs = new FileStream(tmpName, FileMode.Create, FileAccess.Write);
				BinaryWriter bw = new BinaryWriter(fs);
				bw.Write(q1);
				bw.Write(q2);
				bw.Write(q3);
				bw.Write(q4);
				bw.Write(trigrams.Count);
				trigrams.Save(bw);
				bw.Close();
				fs.Close();
				File.Copy(tmpName, filename, true);
				File.Delete(tmpName);
			}
			catch (IOException)
			{
				throw;
			}
		}

		public void ClearTrigrams()
		{
			trigrams.Clear();
		}

		public void ResetSentence()
		{
			curSentence = null;
		}

		public void AddWord(string word)
		{
			if (curSentence == null)
				curSentence = new LinkedList<string>();
			// New words go to the front, so the list holds the sentence newest-first.
			curSentence.AddFirst(word);
		}

		public int Predict(string stem, int maxPredictions, bool predictOnlySymbols, out List<string> predictions)
		{
			predictions = null;
			return 0;
		}
	}
}
