namespace PelteMex.Atom
{
    /// <summary>Object that holds a setting event.  Because we
    /// don't know what type of atom we will be setting poperties/
    /// actions on the best we can do is to hold an object with a
    /// type and let the object going in figure it out - this is
    /// better than switch statement based on name because it forces
    /// the atom author sending the event to know the expected params
    /// in the receiver.  We have a minimum amount of type safety thanks
    /// to the atom type property.</summary>
    public class EventObjectSetting
    {
        /// <summary>
        /// The receiver interprets Value according to Type, and must cast it to the type that this
        /// Type promises.
        /// </summary>
        public EventObjectType Type;
        public object Value;

        public EventObjectSetting(EventObjectType type, object value)
        {
            Type = type;
            Value = value;
        }
    }
}
