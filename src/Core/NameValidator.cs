/*
 * Checks user-entered names against per-kind rules and produces matching error messages.
 * NameIsValid picks a regular expression for the kind and, for most kinds, also rejects names made
 * only of whitespace. KeyPressValid filters single typed characters with the same kinds. FixupName
 * uses KeyPressValid to turn an invalid name into a usable one. BaseName strips a trailing
 * separator and number so related names can be grouped.
 */
using System;
using System.Text.RegularExpressions;

namespace PelteMex.Core
{
    public static class NameValidator
    {
        //======================================================================
        public enum Type { Object, FuncOrVar, TagList, File, Path, CategoryPath, TagCore, Device = Object };

        //======================================================================
        public static bool NameIsValid(Type type, string name)
        {
            if( name == null || name.Length <= 0 )
                return false;

            // Every kind except FuncOrVar also rejects whitespace-only names. FuncOrVar skips that
            // check because its pattern already requires a letter or underscore.
            if( type == Type.Object )
                return _eventNamingRegEx.IsMatch(name) && ! _allSpacesRegEx.IsMatch(name);
            if( type == Type.TagList )
                return _tagListNamingRegEx.IsMatch(name) && ! _allSpacesRegEx.IsMatch(name);
            if( type == Type.File )
                return _fileNamingRegEx.IsMatch(name) && ! _allSpacesRegEx.IsMatch(name);
            // A path is valid in Windows form (drive letter or leading backslash). When the host
            // separator is '/', the Unix form is also accepted. For example, "C:\dir\file" and
            // "C:\" match, but "C:" alone does not, because a backslash must follow the drive.
            if( type == Type.Path )
                return (_pathNamingRegEx.IsMatch(name) || (System.IO.Path.DirectorySeparatorChar == '/' && _hostPathNamingRegEx.IsMatch(name))) && ! _allSpacesRegEx.IsMatch(name);
            if( type == Type.CategoryPath )
                return _categoryPathNamingRegEx.IsMatch(name) && ! _allSpacesRegEx.IsMatch(name);
            if( type == Type.TagCore )
                return _tagCoreNamingRegEx.IsMatch(name) && ! _allSpacesRegEx.IsMatch(name);

            // FuncOrVar and any other kind end up here. For example, "a1" and "_x" pass, while
            // "123" fails because it lacks a letter or underscore.
            return _funcOrVarNamingRegEx.IsMatch(name);
        }

        //======================================================================
        public static bool NameIsValid(Type type, string name, string objName, out string errString)
        {
            return NameIsValid(type, name, false, objName, out errString);
        }

        //======================================================================
        public static bool NameIsValid(Type type, string name, bool allowBlank, string objName, out string errString)
        {
            // A blank name succeeds only when allowBlank is set, with a null error. Otherwise the
            // article is chosen from objName, so objName "object" gives "An object name cannot be
            // blank."
            bool isValid = false;
            if( name == null || name.Length <= 0 )
            {
                if (allowBlank)
                {
                    isValid = true;
                    errString = null;
                    return isValid;
                }

                string tmpStr = StartsWithVowel(objName) ? "An " : "A ";
                errString = tmpStr + objName + " name cannot be blank.";
            }

            else
            {
                // A non-blank name gets an error string only when it fails; a valid name leaves
                // errString null.
                isValid = NameIsValid(type, name);
                    errString = !isValid ? (BadNameError(type, objName)) : null;
            }

            return isValid;
        }

        /// <summary>
        /// Only the first character is lowercased and tested. 'y' counts as a consonant, and a null
        /// or empty objName yields "A ".
        /// </summary>
        private static bool StartsWithVowel(string objName)
        {
            if (string.IsNullOrEmpty(objName))
                return false;
            char cLetter = objName[0];
            cLetter = Char.ToLower(cLetter);
            switch (cLetter)
            {
                case 'a':
                case 'e':
                case 'i':
                case 'o':
                case 'u':
                    return true;
                default:
                    return false;
            }
        }

        //======================================================================
        public static bool KeyPressValid(Type type, char c)
        {
            // Character 8 is always allowed so the user can delete text in every kind of field.
            if (c == 8)  // backspace
                return true;

            if (type == Type.Object)
            {
                if (c == '\\' || c == '/' || c == '~' || c == '\"' || c == '@')
                    return false;
                return true;
            }
            else if (type == Type.TagList)
            {
                if (((c < 'a') || (c > 'z')) &&
                    ((c < 'A') || (c > 'Z')) &&
                    ((c < '0') || (c > '9')) &&
                    (c != '_') &&
                    (c != ',') &&
                    (c != ' '))
                {
                    return false;
                }
                return true;
            }
            else if (type == Type.CategoryPath)
            {
                if (((c < 'a') || (c > 'z')) &&
                    ((c < 'A') || (c > 'Z')) &&
                    ((c < '0') || (c > '9')) &&
                    (c != '_') &&
                    (c != '\\') &&
                    (c != ' '))
                {
                    return false;
                }
                return true;
            }
            else if (type == Type.File)
            {
                if (c == '\\' || c == '/' || c == '\"' || c == ':' || c == '*' || c == '?' || c == '<' || c == '>' || c == '|')
                    return false;
                return true;
            }
            else if (type == Type.Path)
            {
                if (c == '*' || c == '?' || c == '<' || c == '>' || c == '|')
                    return false;
                return true;
            }
            else if (type == Type.TagCore)
            {
                if (c == '\\' || c == ':')
                    return false;
                return true;
            }
            else
            {
                // FuncOrVar and any unlisted kind accept only ASCII letters, digits and
                // underscore.
                if (((c < 'a') || (c > 'z')) &&
                    ((c < 'A') || (c > 'Z')) &&
                    ((c < '0') || (c > '9')) &&
                    (c != '_'))
                {
                    return false;
                }
                return true;
            }
        }

        //======================================================================
        public static string FixupName(Type type, string name)
        {
            // Blank input becomes "unknown", and a name that already passes NameIsValid is
            // returned unchanged.
            if (name == null || name.Length <= 0)
            {
                return "unknown";
            }
            else if (NameIsValid(type, name))
            {
                return name;
            }
            else
            {
                // Each character rejected by KeyPressValid is replaced by an underscore, so the
                // result keeps the original length. For example, FuncOrVar "my-var" becomes
                // "my_var".
                int sz = name.Length;
                char[] res = new char[sz];
                for (int i = 0; i < sz; i++)
                {
                    char c = name[i];
                    if (!KeyPressValid(type, c))
                        c = '_';
                    res[i] = c;
                }
                return new string(res);
            }
        }

        //======================================================================
        public static string BadNameError(Type type, string objName)
        {
            // Picks a message by kind that describes that kind's rules. It always starts with "A "
            // regardless of objName.
            string errString;
            if (type == Type.Object)
            {
                errString = "A " + objName + " name cannot contain backslash ( \\ ), forward slash ( / ), tilde ( ~ ),  at ( @ ), or double quotes ( \" ) or contain only spaces.";
            }
            else if (type == Type.TagList)
            {
                errString = "A " + objName + " name can only contain letters, numbers, commas, or underscores.  It must also contain at least one letter or underscore.";
            }
            else if (type == Type.File)
            {
                errString = "A " + objName + " name cannot contain backslashes ( \\ ), forward slashes ( / ), colons ( : ), stars ( * ), questions ( ? ), arrows ( <, > ), bars ( | ),  or double quotes ( \" ) and cannot contain only spaces.";
            }
            else if (type == Type.Path)
            {
                errString = "A " + objName + " name cannot contain stars ( * ), questions ( ? ), arrows ( <, > ), bars ( | ),  or double quotes ( \" ) and cannot contain only spaces.";
            }
            else if (type == Type.CategoryPath)
            {
                errString = "A " + objName + " name can only contain letters, numbers, backslashes, or underscores.  It must also contain at least one letter or underscore.";
            }
            else if (type == Type.TagCore)
            {
                errString = "A " + objName + " name cannot contain backslashes ( \\ ) or periods ( . ) and cannot contain only spaces.";
            }
            else
            {
                errString = "A " + objName + " name can only contain letters, numbers, or underscores.  It must also contain at least one letter or underscore.";
            }

            return errString;
        }

        //======================================================================
        public static string BaseName(string name)
        {
            // if we have a trailing number (seperated from the base name with a _ or ' ') strip it off
            MatchCollection collection = _baseNumericName.Matches(name);
            // if the name contains valid stuff, return it
            if( collection.Count > 0 )
                return collection[0].Value;

            // if not, the same name is probably all we have to offer as a base
            return name;
        }

        //
        // this RexEx string makes sure that the first char is a letter or _ and all 
        //  others are words (letters, numbers or _
        //
        private static Regex _baseNumericName = new Regex(@".+(?=[_ ]\d+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Word characters only, with at least one letter or underscore somewhere in the name.
        /// </summary>
        private static Regex _funcOrVarNamingRegEx = new Regex(@"^\w*[_a-zA-Z]+\w*$", RegexOptions.Compiled);
        /// <summary>
        /// Used for Object (and Device): any characters except backslash, double quote, slash,
        /// tilde and at sign.
        /// </summary>
        private static Regex _eventNamingRegEx = new Regex(@"^[^\\""/~@]*$", RegexOptions.Compiled);
        private static Regex _allSpacesRegEx = new Regex(@"^\s*$", RegexOptions.Compiled);
        /// <summary>
        /// Comma-separated word groups with optional whitespace and commas around them. For
        /// example, "red, blue_2" matches, but "a-b" fails on the hyphen.
        /// </summary>
        private static Regex _tagListNamingRegEx = new Regex(@"^[,\s]*(\w*)\s*(,[\s]*\w*\s*)*$", RegexOptions.Compiled);
        /// <summary>
        /// Optional whitespace around a name part, optional dots, and an extension part. None of
        /// these may contain slash, colon, star, question mark, angle brackets, double quote, bar
        /// or backslash.
        /// </summary>
        private static Regex _fileNamingRegEx = new Regex(@"^\s*([^/:*?<>""|\\]+)\s*[.]*\s*([^/:*?<>""|\\]*)\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		private static Regex _pathNamingRegEx = new Regex(@"^(([a-zA-Z]\:)|(\\))(\\{1}|((\\{1})[^\\]([^/:*?<>""|]*))+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled); //Matches any valid path
		/// <summary>On a host whose paths are rooted at "/" (Mono on Unix), such a path, for example "/home/dir/file".</summary>
		private static Regex _hostPathNamingRegEx = new Regex(@"^/[^*?<>""|]*$", RegexOptions.Compiled);
        /// <summary>
        /// Word characters, whitespace and backslashes only.
        /// </summary>
        private static Regex _categoryPathNamingRegEx = new Regex(@"^[\s\w\\]*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Anything except backslash and colon.
        /// </summary>
        private static Regex _tagCoreNamingRegEx = new Regex(@"^[^\\:]*$", RegexOptions.Compiled);
    }
}
