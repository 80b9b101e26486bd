/*
 * Holds optional speech settings, where each Has flag says whether its setting applies. Voice,
 * Volume, Speed, Pitch and ContextType matter only while their flag is set, and emphasis and
 * spelling are flags alone. Styles can be copied, compared by value and hashed consistently with
 * that comparison. They also render as a short label and a blended display color. Context types
 * index two parallel 19-entry name tables by their integer value.
 */
using System;
using System.Drawing;

namespace PelteMex.Core
{
    public class SpeechStyle
    {
        public bool HasVoice;
        public String Voice;
        public bool HasVolume;
        public int Volume;
        public bool HasSpeed;
        public int Speed;
        public bool HasPitch;
        public int Pitch;
        public bool HasEmphasis;
        public bool HasSpell;
        public bool HasContextType;
        public MPIContextType ContextType;

        /// <summary>
        /// A new style applies nothing; the value fields keep their defaults until a flag is set.
        /// </summary>
        public SpeechStyle()
        {
            HasVoice = false;
            HasVolume = false;
            HasSpeed = false;
            HasPitch = false;
            HasEmphasis = false;
            HasSpell = false;
            HasContextType = false;
        }
        /// <summary>
        /// A null source gives an all-flags-off style instead of throwing.
        /// </summary>
        public SpeechStyle(SpeechStyle toCopy) : this()
        {
            if (toCopy != null)
                SetValues(toCopy);
        }
        private void SetValues(SpeechStyle src)
        {
            HasVoice = src.HasVoice;
            Voice = src.Voice;

            HasVolume = src.HasVolume;
            Volume = src.Volume;

            HasSpeed = src.HasSpeed;
            Speed = src.Speed;

            HasPitch = src.HasPitch;
            Pitch = src.Pitch;

            HasEmphasis = src.HasEmphasis;
            HasSpell = src.HasSpell;

            HasContextType = src.HasContextType;
            ContextType = src.ContextType;
        }
        /// <summary>
        /// Unlike the copy constructor, a null source returns null.
        /// </summary>
        public static SpeechStyle Copy(SpeechStyle toCopy)
        {
            if (toCopy == null)
                return null;

            return new SpeechStyle(toCopy);
        }

        public bool AnyStyles()
        {
            return (HasContextType || HasEmphasis || HasPitch || HasSpeed || HasSpell || HasVoice || HasVolume);
        }


        // Don't Change the order. The names coorespond to the Context Attribute in order
        private static String[] _mpiValueAbbrs =
               { "", "mdy", "dmy", "ymd", "ym", "my", "dm", "md", "year", "time", "num", "num", "frac", "num", "phone", "money", "web", "email", "address" };
        // Don't Change the order. The names coorespond to the Context Attribute in order
        private static String[] _mpiValueNames =
               { "none", "Date - m/d/y", "Date = d/m/y", "Date - y/m/d", "Date - y/m", "Date - m/y", "Date - d/m", "Date - m/d", "Year", "Time", "Cardinal number", "Digit", "Fraction", "Decimal number", "Phone number", "Currency", "Web address", "Email address", "Street address" };

        /// <summary>
        /// Looks up the long name by the enum's integer value, so a value outside 0 to 18 throws
        /// IndexOutOfRangeException. In the short table, cardinal, digit and decimal numbers all
        /// share the abbreviation num.
        /// </summary>
        public static String MPIContextTypeName(MPIContextType mpiType)
        {
            return _mpiValueNames[(int)mpiType];
        }


        private static Color _voiceColor = Color.DarkOrange;
        private static Color _volumeColor = Color.Green;
        private static Color _speedColor = Color.Blue;
        private static Color _pitchColor = Color.Pink;
        private static Color _emphasisColor = Color.Red;
        private static Color _spellColor = Color.Cyan;
        private static Color _contextColor = Color.Purple;

        /// <summary>
        /// Averages the RGB of every set style's color at full opacity, or returns LightGray when
        /// none is set. For example, speed (Blue, 0,0,255) plus volume (Green, 0,128,0) sums to
        /// 0,128,255, and dividing by 2 gives 0,64,127.
        /// </summary>
        public Color DisplayColor()
        {
            int red = 0, green = 0, blue = 0;
            int cnt = 0;
            if (HasContextType)
            {
                AddColor(_contextColor, ref red, ref green, ref blue);
                ++cnt;
            }
            if (HasEmphasis)
            {
                AddColor(_emphasisColor, ref red, ref green, ref blue);
                ++cnt;
            }
            if (HasPitch)
            {
                AddColor(_pitchColor, ref red, ref green, ref blue);
                ++cnt;
            }
            if (HasSpeed)
            {
                AddColor(_speedColor, ref red, ref green, ref blue);
                ++cnt;
            }
            if (HasSpell)
            {
                AddColor(_spellColor, ref red, ref green, ref blue);
                ++cnt;
            }
            if (HasVoice)
            {
                AddColor(_voiceColor, ref red, ref green, ref blue);
                ++cnt;
            }
            if (HasVolume)
            {
                AddColor(_volumeColor, ref red, ref green, ref blue);
                ++cnt;
            }

            if (cnt == 0)
                return Color.LightGray;

            // Channels are packed as 0xAARRGGBB: blue in the low byte, then green, then red, with
            // alpha 0xff on top.
            return Color.FromArgb(((blue/cnt) & 0xff) | ((green/cnt) & 0xff) << 8 | ((red/cnt) & 0xff) << 16 | (0xff << 24));
        }

        /// <summary>
        /// Builds a comma-separated label in the fixed order context, emphasis, pitch, rate, spell,
        /// voice, volume. It stops at the first item beyond maxLines, which is written as "...".
        /// For maxLines 2 with emphasis, pitch 3 and speed -1, the result is "Emph,Pitch(+3),...".
        /// With maxLines 0, any set style gives "...".
        /// </summary>
        public String DisplayString(int maxLines)
        {
            int cnt = 0;
            String str = "";
            if (HasContextType)
            {
                AddToDisplay("Cntxt(" + _mpiValueAbbrs[(int)ContextType] + ")", ref str, ref cnt, maxLines);
                if (cnt > maxLines)
                    return str;
            }
            if (HasEmphasis)
            {
                AddToDisplay("Emph", ref str, ref cnt, maxLines);
                if (cnt > maxLines)
                    return str;
            }
            if (HasPitch)
            {
                String pitch = "Pitch(";
                // Non-negative values get an explicit plus sign; negative values already print
                // their minus.
                if (Pitch >= 0)
                    pitch += "+";
                pitch += Pitch + ")";
                AddToDisplay(pitch, ref str, ref cnt, maxLines);
                if (cnt > maxLines)
                    return str;
            }
            if (HasSpeed)
            {
                String speed = "Rate(";
                if (Speed >= 0)
                    speed += "+";
                speed += Speed + ")";
                AddToDisplay(speed, ref str, ref cnt, maxLines);
                if (cnt > maxLines)
                    return str;
            }
            if (HasSpell)
            {
                AddToDisplay("Spell", ref str, ref cnt, maxLines);
                if (cnt > maxLines)
                    return str;
            }
            if (HasVoice)
            {
                AddToDisplay("Voice(" + Voice + ")", ref str, ref cnt, maxLines);
                if (cnt > maxLines)
                    return str;
            }
            if (HasVolume)
            {
                AddToDisplay("Volume(" + Volume + ")", ref str, ref cnt, maxLines);
                if (cnt > maxLines)
                    return str;
            }
            return str;
        }

        #region Equality

        /// <summary>
        /// Two nulls are equal and a single null is not. Otherwise every flag must match and, for
        /// each set flag that carries a value, that value too, so values behind cleared flags are
        /// ignored. Voice names compare by ordinal string equality.
        /// </summary>
        public static bool operator ==(SpeechStyle s1, SpeechStyle s2)
        {
            if ((object)s1 == null)
                return ((object)s2 == null);
            if ((object)s2 == null)
                return (false);
            if (s1.HasContextType != s2.HasContextType || s1.HasEmphasis != s2.HasEmphasis ||
                s1.HasPitch != s2.HasPitch || s1.HasSpeed != s2.HasSpeed ||
                s1.HasSpell != s2.HasSpell || s1.HasVoice != s2.HasVoice ||
                s1.HasVolume != s2.HasVolume)
            {
                return false;
            }
            if ((s1.HasContextType && s1.ContextType != s2.ContextType) ||
                (s1.HasPitch && s1.Pitch != s2.Pitch) || (s1.HasSpeed && s1.Speed != s2.Speed) ||
                (s1.HasVoice && s1.Voice != s2.Voice) || (s1.HasVolume && s1.Volume != s2.Volume))
            {
                return false;
            }

            return true;
        }

        public static bool operator !=(SpeechStyle s1, SpeechStyle s2)
        {
            return !(s1 == s2);
        }

        public override bool Equals(object obj)
        {
            // A null argument casts to null and compares unequal to this instance.
            return (this == (SpeechStyle)obj);
        }

        /// <summary>
        /// Mixes in only values whose flag is set, so equal styles hash alike as == requires. The
        /// +1 offset makes a set flag with value 0 hash differently from a cleared flag.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (HasContextType ? (int)ContextType + 1 : 0);
                hash = hash * 31 + (HasEmphasis ? 1 : 0);
                hash = hash * 31 + (HasPitch ? Pitch + 1 : 0);
                hash = hash * 31 + (HasSpeed ? Speed + 1 : 0);
                hash = hash * 31 + (HasSpell ? 1 : 0);
                hash = hash * 31 + (HasVoice ? (Voice == null ? 0 : Voice.GetHashCode()) + 1 : 0);
                hash = hash * 31 + (HasVolume ? Volume + 1 : 0);
                return hash;
            }
        }

        #endregion Equality

        private void AddColor(Color color, ref int red, ref int green, ref int blue)
        {
            red += color.R; green += color.G; blue += color.B;
        }
        /// <summary>
        /// The post-increment puts a comma before every item but the first, after which cnt counts
        /// the item just placed. Once cnt passes maxLines, the item is replaced by "..." and the
        /// caller returns.
        /// </summary>
        private void AddToDisplay(String toAdd, ref String str, ref int cnt, int maxLines)
        {
            if (cnt++ > 0)
                str += ",";

            if (cnt > maxLines)
                str += "...";
            else
                str += toAdd;
        }
    }
}
