using System;
using PelteMex.AseCore;
using PelteMex.Core;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;

namespace PelteMex.AseAtom
{
    /// <summary>
    /// PerfEvent actions.
    /// </summary>
    [ActionAttr(category = ActionCategory.System)]
    public class AtomPerfEvent
    {
        #region Actions

        [ActionAttr(descriptionKey = "PerfEvent1_DescriptionKey")]
        public static void PerfEvent(
            AtomContext context,
            [ActionParam("PerfEvent_eventXml_desc")]
            string eventXml
            ) {
            if (string.IsNullOrEmpty(eventXml))
                return;

            // Zero means the open tag end was not found; since the scan starts at 1, a found
            // position is always greater than zero.
            int xmlFinishIndex = 0;

            // You could do a quick pre-check on eventXml, and
            // ensure that it starts with a '<' and contains a
            // '/' or '>', but the below algorithm should be
            // equally effective.

            // Go through the event XML to find the
            // first occurrence of only white-space, '>' or '/'
            if (eventXml[0] == '<') {
                // Scans for the end of the element name; only a space, '>' or '/' ends it, so a
                // tab or newline after the name is not treated as a break.
                for (int i = 1; i < eventXml.Length; ++i) {
                    char ch = eventXml[i];
                    switch (ch) {
                        case ' ':
                        case '>':
                        case '/':
                            xmlFinishIndex = i;
                            // Setting i past the end stops the for loop, because the break only
                            // leaves the switch.
                            i = eventXml.Length;
                            break;
                        default:
                            break;
                    }
                }
            }

            // If we found the end of the open tag, then we can create
            // our timestamp and insert an additional attribute into the
            // event XML.
            if (xmlFinishIndex > 0) {
                // Timestamp the event.
                string timestamp = TextConverter.ToString(DateTime.Now);
                // A StringBuilder will dynamically resize
                // if the event XML is larger than the supposed buffer.
                System.Text.StringBuilder builder = new System.Text.StringBuilder(
                    eventXml.Length // Original size
                    + timestamp.Length // Timestamp size
                    + 11 // The text ' evnttm=\"\"'
                );

                // The timestamp attribute goes straight after the element name, e.g. "<tap
                // x=\"1\"/>" becomes "<tap evnttm=\"...\" x=\"1\"/>".
                builder.Append(eventXml, 0, xmlFinishIndex);
                builder.AppendFormat(" evnttm=\"{0}\"", timestamp);

                // Append the remaining event XML and send the message.
                builder.Append(eventXml, xmlFinishIndex, eventXml.Length - xmlFinishIndex);
                context.MainWindow.AppMngr.PerfEventMngr.SendEvent(builder.ToString());
            }
            else {
                // We couldn't find where the open tag ends, so just send the
                // unmodified event XML.
                context.MainWindow.AppMngr.PerfEventMngr.SendEvent(eventXml);
            }
        }

        /// <summary>
        /// Builds a self-closing element from a name and a flat list of alternating attribute names
        /// and values, then hands it to the string overload, which adds the timestamp.
        /// </summary>
        [ActionAttr(flags = ActionFlags.Default, descriptionKey = "PerfEvent2_DescriptionKey")]
        public static void PerfEvent(
            AtomContext context,
            [ActionParam("PerfEvent_eventName_desc")]
            string eventName,
            [ActionParam("PerfEvent_paramList_desc")]
            AseListVar paramList
            ) {
            if (string.IsNullOrEmpty(eventName))
                return;

            // Build the XML for the perf event using the event name and
            // event attributes.
            System.Text.StringBuilder builder = new System.Text.StringBuilder(1024);
            builder.AppendFormat("<{0}", eventName);

            if (paramList != null) {

                string[] eventAttr = new string[2];
                int attrIndex = 0;

                // The list is read with indexes 1 through Count, so element 1 is the first name
                // and element 2 its value.
                for (int i = 1; i <= paramList.Count; ++i) {
                    object val = paramList.GetElement(i);
                    eventAttr[attrIndex] = (val == null ? null : val.ToString());
                    if (attrIndex == 1) {
                        // A pair is written only when both name and value are non-empty; the other
                        // pair is dropped whole, and a trailing unpaired name is ignored.
                        if(!string.IsNullOrEmpty(eventAttr[0]) &&
                            !string.IsNullOrEmpty(eventAttr[1])) {
                            builder.AppendFormat(
                                " {0}=\"{1}\"",
                                eventAttr[0],
                                eventAttr[1]
                            );
                        }
                    }
                    // Toggling between slot 0 and 1 keeps names and values in step; e.g. a list of
                    // five items gives two pairs and an unused fifth.
                    attrIndex = (attrIndex == 0 ? 1 : 0);
                }
            }

            // The result always ends "/>", so the open tag scan later finds the '/' at least, even
            // with no attributes.
            builder.Append("/>");

            PerfEvent(context, builder.ToString());
        }

        #endregion

    }
}
