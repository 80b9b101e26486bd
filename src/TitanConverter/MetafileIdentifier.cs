using System;
using System.Collections.Generic;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// Gives pictures stored as enhanced metafiles an ID by looking up checksums of their bytes in
	/// tables loaded from a data file.
	/// </summary>
	class MetafileIdentifier
	{
		#region Constants

		// upper checksum bound on table below
		public const uint ChecksumLimit = 2;

		// checksum filename
		public const string ChecksumFilename = "TitanChecksumMap.dat";

		// storage directory (should be C:\Projects\PelteMex\TitanBridge\Data)
		public const string ChecksumFileFolder =
			@"C:\Projects\PelteMex\TitanBridge\Data\";

		#endregion

		#region Private variables

		/// <summary>
		/// One table per checksum type, keyed by checksum; stays null until the first lookup loads
		/// the file.
		/// </summary>
		private static Dictionary<uint, uint>[] _checksumDictionaries;

		#endregion

		#region Initialization

		/// <summary>
		/// The file holds two tables, each a uint entry count followed by that many uint key and
		/// value pairs. Returns false without touching the tables when the file is absent, so later
		/// calls try again.
		/// </summary>
		public static bool LoadChecksumDictionaries()
		{
			string sPath = string.Format(@"{0}\{1}", PelteMex.LWData.LWDataManager.ApplicationPath, ChecksumFilename);
			if(!System.IO.File.Exists(sPath))
			{
				System.Console.WriteLine("Could not find checksum dictionary");
				return false;
			}
			System.IO.FileStream fstream = System.IO.File.OpenRead(sPath);
			System.IO.BinaryReader br = new System.IO.BinaryReader(fstream);
			
			uint i;
			uint iKey;
			uint iValue;
			int iDictSize;
			_checksumDictionaries = new Dictionary<uint, uint>[2];
			for(i = 0; i < 2; i++)
			{
				// read size
				iDictSize = (int)br.ReadUInt32();

				// Small tables get a fixed initial capacity of 7; larger ones start at a quarter
				// of their entry count plus one, and the dictionary grows as needed.
				if(iDictSize > 24)
				{
					_checksumDictionaries[i] = new Dictionary<uint, uint>(iDictSize / 4 + 1);
				}
				else
				{
					_checksumDictionaries[i] = new Dictionary<uint, uint>(7);
				}
				
				// individual key, value pairs
				for(int j = 0; j < iDictSize; j++)
				{
					iKey = br.ReadUInt32();
					iValue = br.ReadUInt32();
					// Indexer assignment, so a repeated key keeps its last value instead of
					// throwing.
					_checksumDictionaries[i][iKey] = iValue;
				}
			}

			br.Close();
			fstream.Close();

			return true;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Determines the ID of a given metafile
		/// </summary>
		/// <param name="data">byte stream</param>
		/// <param name="defaultID"> ID currently assigned by
		/// metafile library.</param>
		/// <returns>determined id or 0 if id could not be determined;</returns>
		public static ushort FindID(byte[] data, ushort defaultID)
		{
			// IDs in this range are taken as already valid and returned without hashing.
			if(defaultID >= 5000 && defaultID < 63000)
			{
				return defaultID;
			}

	 		if (!PelteMex.Core.MetafileHelper.IsEnhancedMetafile(data))
			{
				return 0;
			}

			// A picture that already has an ID and carries no comment records keeps that ID.
			if (defaultID > 0 && !PelteMex.Core.MetafileHelper.EnhancedHasComments(data))
			{
				return defaultID;
			}
			
			if(_checksumDictionaries == null)
			{
				if(!LoadChecksumDictionaries())
				{
					return defaultID;
				}
			}
			
			System.Runtime.InteropServices.GCHandle gch;
			// The array is pinned so the header can be copied straight out of its first bytes; the
			// handle is freed at once because the struct is a copy.
			gch = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
			PelteMex.Core.MyEnhancedMetaHeader header = 
				(PelteMex.Core.MyEnhancedMetaHeader)System.Runtime.InteropServices.Marshal.PtrToStructure(gch.AddrOfPinnedObject(),
				typeof(PelteMex.Core.MyEnhancedMetaHeader));
			gch.Free();
			
			Dictionary<uint, uint> checksumDictionary;
			uint checksum;
			uint id;
			uint finalID = uint.MaxValue;
			for(uint j = 0; j < 2; j++)
			{
				// determine checksum
				checksum = GetChecksum(
					(int)j, data, ref header);
				
				// match checksum
				checksumDictionary = _checksumDictionaries[j];

				// Any checksum missing from its table means the picture is unknown, giving 0. A
				// stored value of uint.MaxValue is a wildcard that matches without fixing the ID.
				if(checksumDictionary.TryGetValue(checksum, out id))
				{
					if(id != uint.MaxValue)
					{
						// Both tables must agree on the ID; a conflict between two concrete IDs
						// gives 0.
						if(id != finalID && finalID != uint.MaxValue &&
							id != uint.MaxValue)
						{
							return 0;
						}

						if(finalID == uint.MaxValue)
						{
							finalID = id;
						}
					}
				}
				else
				{
					return 0;
				}
			}
			
			if(finalID == uint.MaxValue)
				return 0;
			
			// Table values are cast to ushort, so only the low 16 bits of a stored ID survive.
			return (ushort)finalID;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Let P_k be the kth byte of an E/B metafile
		/// for which:
		/// 0:	x = xor_over_all_4_bytes units of P
		/// 1:	x = sum_over_all_bytes_in_P(P_k)
		/// 2:	x = rclBoundLeft +
		///		rclBoundRight + rclBoundTop + rclBoundBottom +
		///		nRecords + nBytes
		/// </summary>
		/// <param name="index">number between {0, 2}</param>
		/// <param name="data">byte stream</param>
		/// <param name="header">E/B metafile header</param>
		/// <returns></returns>
		private static uint GetChecksum(int index, byte[] data, ref PelteMex.Core.MyEnhancedMetaHeader header)
		{
			uint checksum = 0;

			if(index == 0)
			{
				// type 0
				uint bytePacket;
				// Reads the data as little-endian 4-byte words; a length not divisible by 4 makes
				// the last read run past the end and throw.
				for(int i = 0; i < data.Length; i += 4)
				{
					bytePacket = BitConverter.ToUInt32(data, i);
					checksum ^= bytePacket;
				}
			}
			else if(index == 1)
			{
				// type 1
				for(int i = 0; i < data.Length; i++)
				{
					// A plain byte sum that wraps silently on uint overflow.
					checksum += data[i];
				}
			}
			else if(index == 2)
			{
				// type 2
				checksum =
					(uint)(
					+ header.rclBoundLeft
					+ header.rclBoundRight
					+ header.rclBoundTop
					+ header.rclBoundBottom
					+ header.nRecords
					+ header.nBytes);
			}
			else
			{
				throw new Exception("Fell through checksum map");
			}

			return checksum;
		}

		#endregion
	}
}
