namespace PelteMex.ThemesEditors
{
    /// <summary>
    /// Pairs a property id with its current value for passing to a menu builder.
    /// </summary>
    public struct ThemePropMenuValue
    {
        public int Id;
        public object Value;

        public ThemePropMenuValue(int id, object value)
        {
            Id = id;
            Value = value;
        }
    }
}
