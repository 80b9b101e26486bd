using System;
using System.Drawing;

namespace PelteMex.Core {
    /// <summary>
    /// Represents a font supported by Windows.
    /// </summary>
    internal class SystemFont {
        #region Properties

        /// <summary>
        /// Gets the friendly name.
        /// </summary>
        /// <value>
        /// The user friendly name of the font.
        /// </value>
        public string FriendlyName { get; internal set; }

        /// <summary>
        /// Gets the name of the data.
        /// </summary>
        /// <value>
        /// The name that must be stored in WCF data contracts.
        /// </value>
        public string DataName { get; internal set; }

        /// <summary>
        /// Gets the font family.
        /// </summary>
        /// <value>
        /// The font family.
        /// </value>
        public FontFamily FontFamily { get; internal set; }

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemFont"/> class.
        /// </summary>
        /// <param name="fontFamily">The font family.</param>
        /// <param name="friendlyName">Name of the friendly.</param>
        /// <param name="dataName">Name of the data.</param>
        /// <exception cref="System.ArgumentNullException">The font family cannot be null</exception>
        public SystemFont(FontFamily fontFamily, String friendlyName = null, String dataName = null) {
            // Only fontFamily is required. Both names fall back to fontFamily.Name when they are
            // null or empty.
            if (fontFamily == null) {
                // The single-string ArgumentNullException constructor treats this text as the
                // parameter name, not the message.
                throw new ArgumentNullException("The font family cannot be null");
            }

            this.FontFamily = fontFamily;

            // If the friendly name is missing, use the font's friendly name.
            if (String.IsNullOrEmpty(friendlyName)) {
                this.FriendlyName = fontFamily.Name;
            } else {
                this.FriendlyName = friendlyName;
            }

            // If the data name is missing, use the font's name.
            if (String.IsNullOrEmpty(dataName)) {
                this.DataName = fontFamily.Name;
            } else {
                this.DataName = dataName;
            }
        }

        #endregion
    }
}
