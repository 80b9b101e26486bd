/*
 * Keeps named integer, string and boolean settings in a case-insensitive dictionary and persists
 * them to a Unicode text file through a Tokenizer. UserSettings.Open records the file name and
 * then either creates an empty file or loads the existing one. LoadOneSetting reads each "name =
 * Type, Value = x." entry, builds the matching UserSetting subclass and lets it parse its own
 * fields. Typed getters and setters create entries on demand, and Flush or Close write every entry
 * back through each setting's Save. Each setting raises PropertyChanged when its value changes
 * through its property, and it can also export itself to XML with its name nested in a
 * UserSettingBase element.
 */
namespace PelteMex.LWData
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Drawing;
    using PelteMex.Core;
	using System.Xml.XPath;
	using System.ComponentModel;
	using PelteMex.Interfaces;
	using System.Xml;

	/// <summary>
	/// Carries a line number and message text in its own public fields, which are set only by the
	/// constructor.
	/// </summary>
	public class UserSettingException: ApplicationException
	{
		public int lineNumber;
		public string message;

		public UserSettingException( int lno, string msg )
		{
			lineNumber = lno;
			message = msg;
		}
	}

	public abstract class UserSetting : IExportable, INotifyPropertyChanged
	{
		protected const string XmlElementName = "UserSettingBase";
		protected string _name;
		public string Name
		{
			get{ return _name; }
		}

		/// <summary>
		/// Called by Load after "Value =" has been consumed; an override reads the value token
		/// itself and stores it without raising PropertyChanged.
		/// </summary>
		public abstract void LoadValue( Tokenizer tokenizer );
		public abstract void SaveValue( Tokenizer tokenizer );
		public abstract void SaveType( Tokenizer tokenizer );

		/// <summary>
		/// Trace for "Width = Integer,  Value = 42.": LoadOneSetting has already taken Width, = and
		/// Integer, so this loop reads the comma, Value and =, LoadValue reads 42, and the next
		/// token, a Period, ends the entry and yields true.
		/// </summary>
		public bool Load( Tokenizer tokenizer )
		{
			// Load the settings for a single named setting

			// The syntax we are expecting to read here is as follows:
			//
			//     name = type, [ fields ];
			//

			TokenType token;

			while((token = tokenizer.GetToken()) == TokenType.Comma)
			{
				if((token = tokenizer.GetToken()) != TokenType.Atom)
				{
					return false;
				}
				string fieldName = tokenizer.Token;
				if(tokenizer.GetToken() != TokenType.Equals)
				{
					return false;
				}
				// Any other field name has exactly one token skipped, so unknown fields are only
				// handled when their value is a single token.
				if(fieldName == "Value")
				{
					LoadValue( tokenizer );
				}
				else
				{
					// skip the unknown value field...
					tokenizer.GetToken();
				}
			}
			// Any token other than Comma ends the loop, and only a Period counts as a well-formed
			// end, which matches the "." that Save writes.
			return (token == TokenType.Period) ? true : false;
		}

		/// <summary>
		/// Emits the entry in the form Load reads back, e.g. "Width = Integer," then a new line, "
		/// Value = 42.", and a blank line to separate entries.
		/// </summary>
		public void Save( Tokenizer tokenizer )
		{
			tokenizer.Write( _name );
			tokenizer.Write( " = " );
			SaveType(tokenizer);
			SaveValue(tokenizer);
			tokenizer.Write(".");
			tokenizer.NewLine();
			tokenizer.NewLine();
		}

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// The handler is copied first so that an unsubscribe between the null check and the
			// call cannot leave a null delegate being invoked.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler.Invoke(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion

		#region IExportable

		/// <summary>
		/// Reads only a child element called "name" (case-insensitive); the last such element wins.
		/// </summary>
		public virtual void Load(IXPathNavigable node)
		{
			XPathNodeIterator it = node.CreateNavigator().SelectChildren( XPathNodeType.Element );
			while( it.MoveNext() )
			{
				if( it.Current.Name.Equals("name", StringComparison.OrdinalIgnoreCase ) )
				{
					_name = it.Current.Value;
				}
			}
		}

		public virtual void Save(XmlWriter xmlWriter)
		{
			// Inside UserSetting this constant always resolves to "UserSettingBase", even when
			// called through a subclass's base.Save, because the subclasses hide it with their own
			// constant rather than override it.
			xmlWriter.WriteStartElement(XmlElementName);
			xmlWriter.WriteElementString("name",_name);
			xmlWriter.WriteEndElement();
		}

		#endregion // IExportable
	}

	public class IntegerSetting : UserSetting
	{
		public const string TokenizerString = "Integer";
		public new const string XmlElementName = "IntegerUserSetting";
		private int _settingValue;
		public int SettingValue
		{
			get{ return _settingValue; }
			// The setting's own name, not "SettingValue", is passed as the property name, so
			// listeners can tell settings apart; assigning an equal value raises nothing.
			set
			{
				int oldSettingValue = _settingValue;
				_settingValue = value;
				if(oldSettingValue != _settingValue)
				{
					OnPropertyChanged(_name);
				}
			}
		}

		public IntegerSetting(string settingName)
		{
			_name = settingName;
			// The value -1 marks "not set"; LoadValue falls back to it as well, and GetInteger
			// returns it for missing names.
			_settingValue = -1;
		}

		/// <summary>
		/// The name is set only if the node has a nested UserSettingBase element holding a name
		/// child, because base.Load is reached through that element.
		/// </summary>
		public IntegerSetting(IXPathNavigable node)
		{
			Load(node);
		}

		public override void LoadValue( Tokenizer tokenizer )
		{
			// Set the value for the setting
			if(tokenizer.GetToken() != TokenType.Number)
			{
				// set something...
				_settingValue = -1;
				return;
			}
			_settingValue = tokenizer.Number;
		}

		public override void SaveValue( Tokenizer tokenizer )
		{
			tokenizer.Write(",");
			tokenizer.NewLine();
			tokenizer.Write("  Value = ");
			tokenizer.Write(_settingValue);
		}

		public override void SaveType( Tokenizer tokenizer )
		{
			tokenizer.Write(TokenizerString);
		}

		#region IExportable

		/// <summary>
		/// The node is expected to be the outer IntegerUserSetting element: its "value" child sets
		/// the number, and its UserSettingBase child is handed to base.Load for the name.
		/// </summary>
		public override void Load(IXPathNavigable node)
		{
			XPathNodeIterator it = node.CreateNavigator().SelectChildren( XPathNodeType.Element );
			while( it.MoveNext() )
			{
				if( it.Current.Name.Equals("value", StringComparison.OrdinalIgnoreCase ) )
				{
					// Convert.ToInt32 covers the full int range, so any value
					// written by Save can be read back from XML.
					_settingValue = Convert.ToInt32(it.Current.Value);
				}
				else if( it.Current.Name.Equals(UserSetting.XmlElementName, StringComparison.OrdinalIgnoreCase ) )
				{
					base.Load(it.Current);
				}
			}
		}

		public override void Save(XmlWriter xmlWriter)
		{
			// Produces an IntegerUserSetting element that contains a value element followed by a
			// UserSettingBase element with the name, the shape Load expects.
			xmlWriter.WriteStartElement(XmlElementName);
			xmlWriter.WriteElementString("value", _settingValue.ToString());
			base.Save(xmlWriter);
			xmlWriter.WriteEndElement();
		}

		#endregion // IExportable

	}

	public class StringSetting : UserSetting
	{
		public const string TokenizerString = "String";
		public new const string XmlElementName = "StringUserSetting";
		private string _settingValue;
		public string SettingValue
		{
			get{ return _settingValue; }
			set
			{  
				string oldSettingValue = _settingValue;
				_settingValue = value;
				if(oldSettingValue != _settingValue)
				{
					OnPropertyChanged(_name);
				}
			}
		}

		public StringSetting(string settingName)
		{
			_name = settingName;
			// The value stays null until it is set or loaded, and a null or empty value is never
			// written to the settings file.
			_settingValue = null;
		}

		public StringSetting(IXPathNavigable node)
		{
			Load(node);
		}

		/// <summary>
		/// The tokenizer is expected to hand back a String token's text in Token; any other token
		/// type resets the value to null.
		/// </summary>
		public override void LoadValue( Tokenizer tokenizer )
		{
			// Set the value for the setting
			if(tokenizer.GetToken() != TokenType.String)
			{
				// set something...
				_settingValue = null;
				return;
			}
			_settingValue = tokenizer.Token;
		}

		public override void SaveValue( Tokenizer tokenizer )
		{

			// With no value the entry is saved as just "name = String.", and on reload the Comma
			// loop never runs, so the value comes back as null.
			if( _settingValue != null && _settingValue.Length > 0 )
			{
				tokenizer.Write(",");
				tokenizer.NewLine();
				tokenizer.Write("  Value = ");
				// Write out the string setting value
				tokenizer.Write("\"");
				// Now we need to "escape" characters that are special to the string
				// format.  Back slashes and Quotes
				string aVal = _settingValue.Replace("\\", "\\\\").Replace("\"", "\\\"");
				// Backslashes are doubled before quotes are escaped, so that the quote escapes are
				// not doubled again; C:\a"b is written as "C:\\a\"b".
				tokenizer.Write(aVal);
				tokenizer.Write("\"");
			}
		}

		public override void SaveType( Tokenizer tokenizer )
		{
			tokenizer.Write(TokenizerString);
		}

		#region IExportable

		public override void Load(IXPathNavigable node)
		{
			XPathNodeIterator it = node.CreateNavigator().SelectChildren( XPathNodeType.Element );
			while( it.MoveNext() )
			{
				if( it.Current.Name.Equals("value", StringComparison.OrdinalIgnoreCase ) )
				{
					// The element text is taken as it is, with no unescaping, because the XML form
					// does not use the backslash escapes of the tokenizer format.
					_settingValue = it.Current.Value;
				}
				else if( it.Current.Name.Equals(UserSetting.XmlElementName, StringComparison.OrdinalIgnoreCase ) )
				{
					base.Load(it.Current);
				}
			}
		}

		public override void Save(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement(XmlElementName);
			xmlWriter.WriteElementString("value", _settingValue);
			base.Save(xmlWriter);
			xmlWriter.WriteEndElement();
		}

		#endregion // IExportable

	}

	public class BooleanSetting : UserSetting
	{
		public const string TokenizerString = "Boolean";
		public new const string XmlElementName = "BooleanUserSetting";
		private bool _settingValue;
		public bool SettingValue
		{
			get{ return _settingValue; }
			set
			{
				bool oldSettingValue = _settingValue;
				_settingValue = value;
				if(oldSettingValue != _settingValue)
				{
					OnPropertyChanged(_name);
				}
			}
		}

		public BooleanSetting(string settingName)
		{
			_name = settingName;
			_settingValue = false;
		}

		public BooleanSetting(IXPathNavigable node)
		{
			Load(node);
		}

		/// <summary>
		/// An Atom token is required, and only the exact lowercase text "true" gives true, so
		/// "True" or "yes" in the file load as false.
		/// </summary>
		public override void LoadValue( Tokenizer tokenizer )
		{
			// Set the value for the setting
			if(tokenizer.GetToken() != TokenType.Atom)
			{
				// set something...
				_settingValue = false;
				return;
			}
			if(tokenizer.Token == "true")
			{
				_settingValue = true;
			}
			else
			{
				_settingValue = false;
			}
		}

		public override void SaveValue( Tokenizer tokenizer )
		{
			tokenizer.Write(",");
			tokenizer.NewLine();
			tokenizer.Write("  Value = ");
			if(_settingValue)
			{
				tokenizer.Write("true");
			}
			else
			{
				tokenizer.Write("false");
			}
		}

		public override void SaveType( Tokenizer tokenizer )
		{
			tokenizer.Write(TokenizerString);
		}

		#region IExportable

		public override void Load(IXPathNavigable node)
		{
			XPathNodeIterator it = node.CreateNavigator().SelectChildren( XPathNodeType.Element );
			while( it.MoveNext() )
			{
				if( it.Current.Name.Equals("value", StringComparison.OrdinalIgnoreCase ) )
				{
					// Convert.ToBoolean accepts "True" and "False" in any case, which covers the
					// bool.ToString output written by Save.
					_settingValue = Convert.ToBoolean(it.Current.Value);
				}
				else if( it.Current.Name.Equals(UserSetting.XmlElementName, StringComparison.OrdinalIgnoreCase ) )
				{
					base.Load(it.Current);
				}
			}
		}

		public override void Save(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement(XmlElementName);
			xmlWriter.WriteElementString("value", _settingValue.ToString());
			base.Save(xmlWriter);
			xmlWriter.WriteEndElement();
		}

		#endregion // IExportable

	}

	/// <summary>
	/// Owns the name-to-setting map and the file path; Open must be called before Flush can write
	/// anything, and nothing else uses the object after Close.
	/// </summary>
	public class UserSettings
	{
		private Dictionary<string,UserSetting> settings;
		private string filename;

		/// <summary>
		/// Names are matched ordinal and case-insensitive, so "Width" and "width" refer to the same
		/// setting in the file and through the getters.
		/// </summary>
		public UserSettings()
		{
			// creates the settings dictionary

			settings = new Dictionary<string,UserSetting>(100, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns true both when an empty file is created and when an existing file loads; false
		/// means the file could not be created or read.
		/// </summary>
		public bool Open(string fname)
		{
			// Sets the name of the file we will use to read/write settings
			filename = fname;

			if(!File.Exists(fname))
			{
				// if it doesn't exist, then create it...
			    System.IO.FileStream stream = null;
			    try
			    {
			        // CreateNew throws IOException if the file appeared after the Exists check,
			        // and that case is reported as false.
			        stream = new System.IO.FileStream(fname, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite);
			        if (stream != null)
			            stream.Close();
			        return true;
			    }
			    catch (System.IO.IOException)
			    {
			        return false;
			    }
			}
			else
			{
				return LoadFrom(fname);
			}
		}

		/// <summary>
		/// Entries are merged into the current dictionary, and an entry read from the file replaces
		/// one of the same name.
		/// </summary>
		public bool LoadFrom(string fname)
		{
			// Clear the existing settings and load the new set from disk

		    FileStream fs = null;
		    BinaryReader reader = null;

			try
			{
                if (!File.Exists(fname))
                    return false;

                fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
                // Reading with Encoding.Unicode mirrors SaveTo, which writes with the same
                // encoding after WriteUnicodeID.
                reader = new BinaryReader(fs, Encoding.Unicode);
				Tokenizer tokenizer = new Tokenizer( reader );
				while(LoadOneSetting(tokenizer));
				// Reaching here means parsing stopped at the first entry LoadOneSetting rejected,
				// or at the end of input; true is returned either way, and entries read before
				// that point are kept.
				reader.Close();
				fs.Close();
				return true;
			}
			catch (System.IO.IOException)
			{
			    if (reader != null)
			        reader.Close();
			    if (fs != null)
			        fs.Close();
				return false;
			}
		}

		private bool LoadOneSetting( Tokenizer tokenizer )
		{
			// Load the settings for a single named setting

			// The syntax we are expecting to read here is as follows:
			//
			//     name = type, [ fields ];
			//

			// get the setting's name
			TokenType token = tokenizer.GetToken();
			// A setting name may be a Number token as well as an Atom.
			if(token != TokenType.Atom && token != TokenType.Number)
			{
				return false;
			}
			string settingName = tokenizer.Token;

			// expect a '=' symbol
			if(tokenizer.GetToken() != TokenType.Equals)
			{
				return false;
			}
			// get the setting's type
			if(tokenizer.GetToken() != TokenType.Atom)
			{
				return false;
			}
			string settingType = tokenizer.Token;

			UserSetting setting = null;
			// Type names match case-sensitively against Integer, String and Boolean.
			switch( settingType )
			{
				case IntegerSetting.TokenizerString:
				{
					setting = new IntegerSetting( settingName );
					break;
				}
				case StringSetting.TokenizerString:
				{
					setting = new StringSetting( settingName );
					break;
				}
				case BooleanSetting.TokenizerString:
				{
					setting = new BooleanSetting( settingName );
					break;
				}
				default:
					// An unknown type returns false, which stops the whole LoadFrom loop, so
					// entries after it in the file are not read.
					return false;
			}
			setting.Load(tokenizer);

			// Add the new setting to the dictionary...

			if(settings.ContainsKey(settingName))
			{
				// Removing before adding keeps Add from throwing on a duplicate, so the last entry
				// in the file with a given name (ignoring case) wins.
				settings.Remove(settingName);
			}
			settings.Add(settingName, setting);

			return true;
		}

		public void Flush()
		{
		    // Before Open has set a file name, Flush writes nothing.
		    if(filename != null)
				SaveTo(filename);
		}

		public void Close()
		{
			// Writes the settings to disk before the dictionary is dropped.
			Flush();

			// discard old entries
			settings = null;
		}

		public bool SaveTo(string fname)
		{
            // setup so that it won't try to write the settings file (for unit testing)
            string currentFolder = AppDomain.CurrentDomain.BaseDirectory;
            if (currentFolder.Contains("NUnit"))
            {
                return false;
            }

            FileStream fs;	
			try
			{
				// FileMode.Create truncates an existing file, so the file always holds exactly the
				// entries currently in memory.
				fs = new FileStream(fname, FileMode.Create, FileAccess.ReadWrite);
				BinaryWriter writer = new BinaryWriter(fs, Encoding.Unicode);
				Tokenizer tokenizer = new Tokenizer( writer );
			
				// The marker goes first, ahead of every entry.
				tokenizer.WriteUnicodeID();

				foreach(KeyValuePair<string,UserSetting> kvp in settings)
				{
					UserSetting setting = kvp.Value;
					setting.Save(tokenizer);
				}
				writer.Close();
				fs.Close();
				return true;
			}
			catch (System.IO.IOException)
			{
				return false;
			}
		}

		//////////////////////////////////////////////////////////////////////////
		// base access functions.
		public UserSetting GetSetting( string settingName )
		{
			UserSetting setting;
			if(!settings.TryGetValue(settingName, out setting))
			{
				// it didn't exist...
				return null;
			}
			return setting;
		}

		//////////////////////////////////////////////////////////////////////////
		// value access functions.
		public bool HasSetting( string settingName )
		{
			UserSetting setting;
			return settings.TryGetValue(settingName, out setting);
		}

		/// <summary>
		/// A return of -1 covers a missing name, a name of another type, and a stored -1 alike.
		/// </summary>
		public int GetInteger( string setting )
		{
			UserSetting v;
			if(!settings.TryGetValue(setting, out v))
			{
				// it didn't exist...
				return -1;
			}
			if(!(v is IntegerSetting))
			{
				// it was a different type or something...
				return -1;
			}
			return ((IntegerSetting)v).SettingValue;
		}

		/// <summary>
		/// A missing name is added with the default, so the default is written on the next Flush; a
		/// name of another type still returns -1, not the default.
		/// </summary>
		public int GetInteger( string setting, int defaultValue )
		{
			UserSetting v;
			if(!settings.TryGetValue(setting, out v))
			{
				// it didn't exist...
				this.SetInteger( setting, defaultValue );
				return defaultValue;
			}
			if(!(v is IntegerSetting))
			{
				// it was a different type or something...
				return -1;
			}
			return ((IntegerSetting)v).SettingValue;
		}

		public string GetString( string setting )
		{
			UserSetting v;
			if(!settings.TryGetValue(setting, out v))
			{
				// it didn't exist...
				return null;
			}
			if(!(v is StringSetting))
			{
				// it was a different type or something...
				return null;
			}
			return ((StringSetting)v).SettingValue;
		}

		/// <summary>
		/// A missing name stores the default, and a name of another type returns null.
		/// </summary>
		public string GetString( string setting, string defaultValue )
		{
			UserSetting v;
			if(!settings.TryGetValue(setting, out v))
			{
				// it didn't exist...
				this.SetString( setting, defaultValue );
				return defaultValue;
			}
			if(!(v is StringSetting))
			{
				// it was a different type or something...
				return null;
			}
			return ((StringSetting)v).SettingValue;
		}

		public bool GetBoolean( string setting )
		{
			UserSetting v;
			if(!settings.TryGetValue(setting, out v))
			{
				// it didn't exist...
				return false;
			}
			if(!(v is BooleanSetting))
			{
				// it was a different type or something...
				return false;
			}
			return ((BooleanSetting)v).SettingValue;
		}

		/// <summary>
		/// A missing name stores the default; a name of another type returns false, whatever the
		/// default.
		/// </summary>
		public bool GetBoolean( string setting, bool defaultValue )
		{
			UserSetting v;
			if(!settings.TryGetValue(setting, out v))
			{
				SetBoolean( setting, defaultValue );
				return defaultValue;
			}
			if(!(v is BooleanSetting))
			{
				return false;
			}
			return ((BooleanSetting)v).SettingValue;
		}

		public Rectangle GetRectangle( string setting, Rectangle defaultValue )
		{
			// The rectangle is kept as a string setting, so a missing name first stores an empty
			// string, and the text is then handed to TextConverter.Rectangle together with
			// defaultValue.
			return Core.TextConverter.Rectangle(this.GetString(setting, ""), defaultValue);
		}

		public void SetInteger( string setting, int val )
		{
			// A new setting gets its value through the property, but it has no listeners yet, so
			// only changes to existing entries notify subscribers.
			UserSetting v;
			if(!settings.TryGetValue(setting, out v))
			{
				// it didn't exist...
				IntegerSetting numSetting = new IntegerSetting(setting);
				numSetting.SettingValue = val;
				settings.Add(setting, numSetting);
				return;
			}
			((IntegerSetting)v).SettingValue = val;
		}

		public void SetString( string setting, string val )
		{
			UserSetting v;
			if(!settings.TryGetValue(setting, out v))
			{
				StringSetting stringSetting = new StringSetting(setting);
				stringSetting.SettingValue = val;
				settings.Add(setting, stringSetting);
				return;
			}
			((StringSetting)v).SettingValue = val;
		}

		public void SetBoolean( string setting, bool val )
		{
			UserSetting v;
			if(!settings.TryGetValue(setting, out v))
			{
				BooleanSetting booleanSetting = new BooleanSetting(setting);
				booleanSetting.SettingValue = val;
				settings.Add(setting, booleanSetting);
				return;
			}
			((BooleanSetting)v).SettingValue = val;
		}

		public void SetRectangle( string setting, Rectangle val)
		{
			this.SetString( setting, Core.TextConverter.ToString( val ) );
		}

	}
}
