/*
 * Holds the application's saved preferences as public fields and properties, and keeps them in
 * step with the stored settings through reflection. The constructor builds a table of entries and
 * loads it once. Each entry names a stored setting, the member that mirrors it, and a default.
 * SaveSettings walks the same table back out. The runtime type of each entry's default decides how
 * its value moves: int, bool and string use the typed accessors, and any other type goes through
 * TextConverter as text. An entry's DesignSetting flag picks between LWDataManager.DesignSettings
 * and LWDataManager.Settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.LWData;

namespace PelteMex.AppManager
{
    public class SettingsCache
    {
        /// <summary>
        /// The UnitType, ShowPageTabControl and ShowRulers setters notify this owner's AppUI. It
        /// must be set before those setters first run, which happens during loading in the
        /// constructor.
        /// </summary>
        AppMngr _owner = null;
        /// <summary>
        /// Runtime type of this instance, used to look up members by name during load and save.
        /// </summary>
        Type _thisType;
        /// <summary>
        /// Makes LoadSettings read stored values at most once per instance. Nothing here resets it,
        /// so later calls do not reload.
        /// </summary>
        bool _loaded = false;
        /// <summary>
        /// Entry table built by AddSettings. It is null until then, so AddSettings has to run
        /// before LoadSettings or SaveSettings.
        /// </summary>
        List<CachedSetting> _cachedSettings = null;

        //Cached settings, making raw access possible where awareness, or lazy loading, isn't vital...
        UnitType _unitType = UnitType.Inches;
        /// <summary>
        /// Backing fields for properties whose setters push changes to the UI. The reflection
        /// lookup only finds public members, so these private fields are reached through their
        /// public properties.
        /// </summary>
        bool _showTabPages = true;
        bool _showRulers = true;
        string _pageOrientationDefault = "Landscape";

        /// <summary>
        /// The public fields below are set by reflection through the member names listed in
        /// AddSettings, so renaming one here means changing the matching string there. A field's
        /// initializer is what stays if its entry throws before any value is set.
        /// </summary>
        public bool FullScreenRunMode = true;
        public FormWindowState RunModeWindowState = FormWindowState.Normal;
        public bool ShowHoverState = true;
        public bool ScalePagesToFit = true;

        public InputMethodType InputMethodType = InputMethodType.Null;
        public TTSHighlightType TextHighlightType = TTSHighlightType.Word;
        public TTSRangeHighlightType TextHighlightStyle1 = TTSRangeHighlightType.Bold;
        public TTSRangeHighlightType TextHighlightStyle2 = TTSRangeHighlightType.None;
        public Color TextHighlightColor1 = Color.FromArgb(229, 0, 0);
        public Color TextHighlightColor2 = Color.Black;

        public bool SpeakAudioCue = false;

        public bool DisplayButtonUsage = false;
        public bool RecordButtonUsage = false;

        public bool DoSymbolAnimation = false;

        public bool MsgWndThickCursor = false;

        public AppUIMode DefaultRunMode = AppUIMode.RunWindowed;

        /// <summary>
        /// Read and stored as an int because both this field and its default of 100 are int.
        /// </summary>
        public int FreeformDropGridSize = 100;

        /// <summary>
        /// Private, so instances are built through the owner constructor, which creates the entry
        /// table.
        /// </summary>
        private SettingsCache()
        {

        }

        /// <summary>
        /// Order matters here. The type and the entry table must exist before LoadSettings runs,
        /// and loading writes through property setters that call into the owner's AppUI.
        /// </summary>
        public SettingsCache(AppMngr owner)
        {
            _owner = owner;
            _thisType = this.GetType();
            AddSettings();

            this.LoadSettings();
        }

        /// <summary>
        /// Reads each table entry into its member. Each entry has its own try, so one bad entry is
        /// logged and the rest still load.
        /// </summary>
        public void LoadSettings()
        {
            if (_loaded)
                return;
            _loaded = true;
            foreach (CachedSetting setting in _cachedSettings)
            {
                try
                {
                    UserSettings settings = setting.DesignSetting ? 
                        LWDataManager.DesignSettings : LWDataManager.Settings;

                    // The default's runtime type, not the member's type, decides the conversion
                    // path. A null default gives a null type and skips all three typed branches.
                    Type type = setting.DefaultValue == null ? null : setting.DefaultValue.GetType();

                    // Only public instance members are searched, and the first match is the one
                    // used.
                    MemberInfo[] mi = _thisType.GetMember(setting.MemberName, BindingFlags.Instance | BindingFlags.Public);
                    if (mi != null)
                    {
                        switch (mi[0].MemberType)
                        {
                            case MemberTypes.Field:
                                FieldInfo fi = mi[0] as FieldInfo;
                                if (fi != null)
                                {
                                    // Both types must agree. For example, FreeformDropGridSize has
                                    // an int field and an int default of 100, so it is read with
                                    // GetInteger and 100 as fallback. An int field with a non-int
                                    // default falls to the text path instead.
                                    if (fi.FieldType == typeof(int) && type == typeof(int))
                                    {
                                        fi.SetValue(this, settings.GetInteger(setting.SettingName, (int)setting.DefaultValue));
                                    }
                                    else if (fi.FieldType == typeof(bool) && type == typeof(bool))
                                    {
                                        fi.SetValue(this, settings.GetBoolean(setting.SettingName, (bool)setting.DefaultValue));
                                    }
                                    else if (fi.FieldType == typeof(string) && type == typeof(string))
                                    {
                                        fi.SetValue(this, settings.GetString(setting.SettingName, (string)setting.DefaultValue));
                                    }
                                    else
                                    {
                                        // An empty string marks that nothing is stored. It is
                                        // turned into null before parsing, so a missing
                                        // TextHighlightColor1 reaches Parse as null text with
                                        // Color.FromArgb(229, 0, 0) as the default.
                                        string strVal = settings.GetString(setting.SettingName, string.Empty);
                                        try
                                        {
                                            fi.SetValue(this, TextConverter.Parse(((strVal != string.Empty) ? strVal : null), type, setting.DefaultValue));
                                        }
                                        catch
                                        {
                                            // If TextConverter cannot convert the stored text, the
                                            // field gets the entry's default, not its previous
                                            // value.
                                            fi.SetValue(this, setting.DefaultValue);
                                        }
                                    }
                                }
                                break;
                            case MemberTypes.Property:
                                PropertyInfo pi = mi[0] as PropertyInfo;
                                if (pi != null)
                                {
                                    if (pi.PropertyType == typeof(int) && type == typeof(int))
                                    {
                                        pi.SetValue(this, settings.GetInteger(setting.SettingName, (int)setting.DefaultValue), null);
                                    }
                                    else if (pi.PropertyType == typeof(bool) && type == typeof(bool))
                                    {
                                        pi.SetValue(this, settings.GetBoolean(setting.SettingName, (bool)setting.DefaultValue), null);
                                    }
                                    else if (pi.PropertyType == typeof(string) && type == typeof(string))
                                    {
                                        pi.SetValue(this, settings.GetString(setting.SettingName, (string)setting.DefaultValue), null);
                                    }
                                    else
                                    {
                                        string strVal = settings.GetString(setting.SettingName, string.Empty);
                                        // Unlike the field path, the stored string is passed as
                                        // read, even when empty. A Parse failure reaches the outer
                                        // handler, which logs it and leaves the property
                                        // unchanged.
                                        pi.SetValue(this, TextConverter.Parse(strVal, type, setting.DefaultValue), null);
                                    }
                                }
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only written to the console, and loading continues with the
                    // next entry.
                    Console.WriteLine("Error Loading Settings..." + ex);
                }
            }
        }
        
        /// <summary>
        /// Writes each entry back to the store its flag picks, choosing the accessor by the same
        /// default-type rule as LoadSettings, so each value is written in the form it is read.
        /// There is no per-entry handler here, so an exception stops the loop and reaches the
        /// caller.
        /// </summary>
        public void SaveSettings()
        {

            foreach (CachedSetting setting in _cachedSettings)
            {
                UserSettings settings = setting.DesignSetting ? 
                    LWDataManager.DesignSettings : LWDataManager.Settings;

                Type type = setting.DefaultValue == null ? null : setting.DefaultValue.GetType();


                MemberInfo[] mi = _thisType.GetMember(setting.MemberName, BindingFlags.Instance | BindingFlags.Public);
                if (mi != null)
                {
                    switch (mi[0].MemberType)
                    {
                        case MemberTypes.Field:
                            FieldInfo fi = mi[0] as FieldInfo;
                            if (fi != null)
                            {
                                if (fi.FieldType == typeof(int) && type == typeof(int))
                                {
                                    settings.SetInteger(setting.SettingName, (int)fi.GetValue(this));
                                }
                                else if (fi.FieldType == typeof(bool) && type == typeof(bool))
                                {
                                    settings.SetBoolean(setting.SettingName, (bool)fi.GetValue(this));
                                }
                                else if (fi.FieldType == typeof(string) && type == typeof(string))
                                {
                                    settings.SetString(setting.SettingName, (string)fi.GetValue(this));
                                }
                                else
                                {
                                    object val = fi.GetValue(this);
                                    // Other values, such as enums or Color, are stored as text
                                    // produced for the default's type, which is the form
                                    // LoadSettings later parses.
                                    settings.SetString(setting.SettingName, TextConverter.ToString(val, type));
                                }
                            }
                            break;
                        case MemberTypes.Property:
                            PropertyInfo pi = mi[0] as PropertyInfo;
                            if (pi != null)
                            {
                                if (pi.PropertyType == typeof(int) && type == typeof(int))
                                {
                                    settings.SetInteger(setting.SettingName, (int)pi.GetValue(this, null));
                                }
                                else if (pi.PropertyType == typeof(bool) && type == typeof(bool))
                                {
                                    settings.SetBoolean(setting.SettingName, (bool)pi.GetValue(this, null));
                                }
                                else if (pi.PropertyType == typeof(string) && type == typeof(string))
                                {
                                    settings.SetString(setting.SettingName, (string)pi.GetValue(this, null));
                                }
                                else
                                {
                                    object val = pi.GetValue(this, null);
                                    settings.SetString(setting.SettingName, TextConverter.ToString(val, type));
                                }
                            }
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Reads from the general store, not the design store.
        /// </summary>
        public object GetSetting(string settingName, object defaultValue)
        {
            return GetSetting(settingName, defaultValue, false);
        }

        /// <summary>
        /// Reads a setting that need not be in the entry table. The runtime type of defaultValue
        /// picks the accessor and must match exactly, so a long or short default goes through
        /// TextConverter.Parse on the stored string, with "" as the fallback.
        /// </summary>
        public object GetSetting(string settingName, object defaultValue, bool designSetting)
        {
            UserSettings settings = designSetting ? 
                LWDataManager.DesignSettings : LWDataManager.Settings;

            object returnVal = defaultValue;
            Type type = defaultValue == null ? null : defaultValue.GetType();
            
            if (type == typeof(int))
            {
                returnVal = settings.GetInteger(settingName, (int)defaultValue);
            }
            else if (type == typeof(bool))
            {
                returnVal = settings.GetBoolean(settingName, (bool)defaultValue);
            }
            else if (type == typeof(string))
            {
                returnVal = settings.GetString(settingName, (string)defaultValue);
            }
            else
            {
                returnVal = TextConverter.Parse(settings.GetString(settingName, ""), 
                    type, defaultValue);
            }

            return returnVal;
        }

        /// <summary>
        /// Writes to the general store, not the design store.
        /// </summary>
        public void SetSetting(string settingName, object value)
        {
            SetSetting(settingName, value, false);
        }

        public void SetSetting(string settingName, object value, bool designSetting)
        {
            // A null value writes nothing, so this cannot clear a stored setting.
            if (value == null)
                return;
            Type type = value == null ? null : value.GetType();
            UserSettings settings = designSetting ? 
                LWDataManager.DesignSettings : LWDataManager.Settings;
            // As in GetSetting, the exact runtime type of value chooses the typed setter. Anything
            // else, such as an enum, is written as text from TextConverter.
            if (type == typeof(int))
            {
                settings.SetInteger(settingName, (int)value);
            }
            else if (type == typeof(bool))
            {
                settings.SetBoolean(settingName, (bool)value);
            }
            else if (type == typeof(string))
            {
                settings.SetString(settingName, (string)value);
            }
            else
            {
                settings.SetString(settingName, TextConverter.ToString(value, type));
            }
        }

        /// <summary>
        /// Fills a fresh list, replacing any earlier one. Each default also fixes the type used to
        /// convert its entry, so an enum or Color default sends that member through TextConverter.
        /// </summary>
        private void AddSettings()
        {
            _cachedSettings = new List<CachedSetting>();

            _cachedSettings.Add(new CachedSetting("UnitTypeEnum", "UnitType", default(UnitType), true));
            _cachedSettings.Add(new CachedSetting("ScalePagesToFit", true));
            _cachedSettings.Add(new CachedSetting("RunModeWindowState", FormWindowState.Normal));
            _cachedSettings.Add(new CachedSetting("FullScreenRunMode", true));
            _cachedSettings.Add(new CachedSetting("ShowHoverState", true));
            _cachedSettings.Add(new CachedSetting("ShowPageTabControl", true));

            _cachedSettings.Add(new CachedSetting("InputMethod", "InputMethodType", InputMethodType.Null, false));
            _cachedSettings.Add(new CachedSetting("TextHighlightType", TTSHighlightType.Word));
            _cachedSettings.Add(new CachedSetting("TextHighlightStyle1", TTSRangeHighlightType.Bold));
            _cachedSettings.Add(new CachedSetting("TextHighlightStyle2", TTSRangeHighlightType.None));
            _cachedSettings.Add(new CachedSetting("TextHighlightColor1", Color.FromArgb(229, 0, 0)));
            _cachedSettings.Add(new CachedSetting("TextHighlightColor2", Color.Black));

            _cachedSettings.Add(new CachedSetting("DisplayUsage", "DisplayButtonUsage", false, false));
            _cachedSettings.Add(new CachedSetting("RecordUsage", "RecordButtonUsage", false, false));
            _cachedSettings.Add(new CachedSetting("DoAnimation", "DoSymbolAnimation", false, false));

            _cachedSettings.Add(new CachedSetting("ShowRulers", true));
            _cachedSettings.Add(new CachedSetting("DefaultRunMode", AppUIMode.RunWindowed));

            _cachedSettings.Add(new CachedSetting("SpeakAudioCue", false));
            _cachedSettings.Add(new CachedSetting("MsgWndThickCursor", false));

            _cachedSettings.Add(new CachedSetting("FreeformDropGridSize", 100));
            _cachedSettings.Add(new CachedSetting("PageOrientationDefault", "Landscape"));
        }


        /// <summary>
        /// The setter notifies the UI on every assignment, even when the value is unchanged,
        /// including the assignment made while settings load.
        /// </summary>
        public UnitType UnitType
        {
            get
            {

                return this._unitType;
            }
            set
            {
                this._unitType = value;
                _owner.AppUI.OnUnitTypeChanged(this._unitType);
            }
        }
        /// <summary>
        /// Each assignment shows or hides the page tabs at once through the owner's UI.
        /// </summary>
        public bool ShowPageTabControl
        {
            get
            {
                return this._showTabPages;
            }
            set
            {
                this._showTabPages = value;
                _owner.AppUI.ShowPageTabs(_showTabPages);
            }
        }
        /// <summary>
        /// Each assignment shows or hides the rulers at once through the owner's UI.
        /// </summary>
        public bool ShowRulers
        {
            get
            {
                return this._showRulers;
            }
            set
            {
                this._showRulers = value;
                _owner.AppUI.ShowRulers(_showRulers);
            }
        }

        /// <summary>
        /// Unlike the other wrapped properties, assigning this only changes the stored value and
        /// notifies nothing.
        /// </summary>
        public string PageOrientationDefault
        {
            get
            {
                return this._pageOrientationDefault;
            }
            set
            {
                _pageOrientationDefault = value;
            }
        }
    }
}
