/*
 * Holds one setting's name, the member it maps to, its default value and a design flag.
 */
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.AppManager
{
    class CachedSetting
    {
        public string SettingName;
        public string MemberName;
        public object DefaultValue;
        public bool DesignSetting;

        public CachedSetting(string settingName, object defaultValue)
            : this(settingName, null, defaultValue, false)
        { }

        public CachedSetting(string settingName, string memberName, object defaultValue, bool designSetting)
        {
            SettingName = settingName;
            // A null member name falls back to the setting name, so both names match unless one is
            // given.
            MemberName = (memberName != null) ? memberName : settingName;
            DefaultValue = defaultValue;
            DesignSetting = designSetting;
        }
    }
}
