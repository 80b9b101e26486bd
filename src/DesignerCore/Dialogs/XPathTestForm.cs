/*
 * A dialog that runs a query typed by the user against one AseXmlNode and shows what comes back.
 * Init must be called first with the node and its context. It stores both and renders the node's
 * outer XML in the upper viewer. The Go handler picks XmlGetValue, XmlGetNode or XmlGetNodes from
 * the checked radio button, writes the result text into the lower viewer, and reports exceptions
 * in message boxes. A TextBoxTraceListener added in the constructor copies Trace output into the
 * errors box until the form closes and removes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;

namespace PelteMex.DesignerCore.Dialogs
{
    public partial class XPathTestForm : Form
    {
        /// <summary>
        /// The node being queried. It stays null until Init receives a non-null node, and every Go
        /// click returns at once while it is null.
        /// </summary>
        private AseXmlNode _node;
        /// <summary>
        /// Passed unchanged to each query call; Init does not test it for null.
        /// </summary>
        private AseContext _context;
        /// <summary>
        /// Held so that FormClosed can remove this exact instance from the global Trace.Listeners
        /// collection.
        /// </summary>
        private TextBoxTraceListener _tracelistener;

        /// <summary>
        /// Constructs the interface.
        /// </summary>
        public XPathTestForm()
        {
            InitializeComponent();

            // Trace.Listeners is process-wide, so any Trace output written while the form is open
            // lands in the errors box, not only output from these queries.
            _tracelistener = new TextBoxTraceListener(textBoxErrors);
            Trace.Listeners.Add(_tracelistener);
        }

        /// <summary>
        /// A null node leaves the form untouched, keeping any node and context stored earlier. The
        /// XML text is assigned before rendering, so it stays in the viewer even when Process
        /// throws and the message box is shown.
        /// </summary>
        public void Init(AseXmlNode xmlNode, AseContext context)
        {
            if (xmlNode == null)
                return;

            _node = xmlNode;
            _context = context;

            // Display the xml text...
            xmlViewerNode.Text = _node._node.OuterXml;
            try
            {
                // Force the xml viewer to update/process the text, otherwise it
                // will not appear until after the dialog has been resized or some event
                // that forces an update.
                xmlViewerNode.Process(true);
            }
            catch (Exception e)
            {
                MessageBox.Show(this,
                    "Invalid XML : " + e.Message,
                    "Invalid XML",
                    MessageBoxButtons.OK);
            }
        }

        private void buttonGo_Click(object sender, EventArgs e)
        {
            if (_node == null)
                return;

            // Trimming means a query of only spaces counts as empty and is never passed to the
            // engine.
            string xpath = textBoxQuery.Text.Trim();
            if (xpath.Length == 0)
                return;

            // All three radio buttons sit directly on the form, so exactly one is checked. The
            // value option starts checked, so this branch runs unless the user changes the choice.
            if (radioButtonValue.Checked)
            {
                // XmlGetValue...
                try
                {
                    string result = _node.XmlGetValue(_context, xpath);
                    // A null result is shown as the literal text NULL so that it can be told apart
                    // from an empty string result.
                    if (result == null)
                        xmlViewerResult.Text = "NULL";
                    else
                        xmlViewerResult.Text = result;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this,
                        "Invalid Query : " + ex.Message,
                        "Invalid Query",
                        MessageBoxButtons.OK);
                }
            }
            else if (radioButtonNode.Checked)
            {
                // XmlGetNode...
                try
                {
                    AseXmlNode result = _node.XmlGetNode(_context, xpath);
                    if (result == null)
                        xmlViewerResult.Text = "NULL";
                    else
                    {
                        // As in Init, the text is assigned first and then rendered. A rendering
                        // failure gets its own "Invalid XML (Result)" message so it is not
                        // mistaken for a bad query.
                        xmlViewerResult.Text = result._node.OuterXml;
                        try
                        {
                            // Force the xml viewer to update/process the text, otherwise it
                            // will not appear until after the dialog has been resized or some event
                            // that forces an update.
                            xmlViewerResult.Process(true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(this,
                                "Invalid XML (Result) : " + ex.Message,
                                "Invalid XML",
                                MessageBoxButtons.OK);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this,
                        "Invalid Query : " + ex.Message,
                        "Invalid Query",
                        MessageBoxButtons.OK);
                }
            }
            else if (radioButtonMultiNode.Checked)
            {
                // XmlGetNodes...
                try
                {
                    // Matches are wrapped in one multi_result root element so the joined fragments
                    // form a single XML document for the viewer. For example, two matches a and b
                    // give <multi_result><a/><b/></multi_result>.
                    StringBuilder sbResults = new StringBuilder();
                    sbResults.Append("<multi_result>");
                    AseListVar results = _node.XmlGetNodes(_context, xpath);
                    // When the call returns null, the builder holding the opening tag is simply
                    // discarded.
                    if (results == null)
                        xmlViewerResult.Text = "NULL";
                    else
                    {
                        // Concatenate the returned XML strings...
                        foreach (AseVariable aseVar in results.EnumItems())
                        {
                            AseXmlNode xmlResultNode = aseVar.Value as AseXmlNode;
                            // An item that is not an AseXmlNode adds a text line inside the root
                            // element instead of markup, so the output is still one document.
                            if (xmlResultNode == null)
                                sbResults.AppendLine("NULL Node in result.");
                            else
                                sbResults.Append(xmlResultNode._node.OuterXml);

                        }

                        sbResults.Append("</multi_result>");
                        xmlViewerResult.Text = sbResults.ToString();
                        try
                        {
                            // Force the xml viewer to update/process the text, otherwise it
                            // will not appear until after the dialog has been resized or some event
                            // that forces an update.
                            xmlViewerResult.Process(true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(this,
                                "Invalid XML (Result) : " + ex.Message,
                                "Invalid XML",
                                MessageBoxButtons.OK);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this,
                        "Invalid Query : " + ex.Message,
                        "Invalid Query",
                        MessageBoxButtons.OK);
                }
            }

        }

        /// <summary>
        /// One check box drives both viewers so the node and the result always wrap the same way.
        /// </summary>
        private void checkBoxWordWrap_CheckedChanged(object sender, EventArgs e)
        {
            xmlViewerNode.WordWrap = checkBoxWordWrap.Checked;
            xmlViewerResult.WordWrap = checkBoxWordWrap.Checked;
        }

        private void splitContainer1_Paint(object sender, PaintEventArgs e)
        {
            SplitContainer sc = sender as SplitContainer;
            Point[] grabberPoints = new Point[3];
            int w = sc.Width;
            int h = sc.Height;
            int d = sc.SplitterDistance;
            int sw = sc.SplitterWidth;

            if (sc.Orientation == Orientation.Horizontal)
            {
                // For a horizontal splitter the centre dot sits mid-width and mid-thickness. With
                // the designer values (width 437, distance 133, splitter width 10) the dots fall
                // at y 138 and x 208, 218 and 228.
                grabberPoints[0] = new Point(w / 2, d + sw / 2);
                grabberPoints[1] = new Point(grabberPoints[0].X - 10, grabberPoints[0].Y);
                grabberPoints[2] = new Point(grabberPoints[0].X + 10, grabberPoints[0].Y);
            }
            else
            {
                // The vertical case mirrors this, stacking the three dots 10 pixels apart along
                // the splitter's height.
                grabberPoints[0] = new Point(d + sw / 2, h / 2);
                grabberPoints[1] = new Point(grabberPoints[0].X, grabberPoints[0].Y - 10);
                grabberPoints[2] = new Point(grabberPoints[0].X, grabberPoints[0].Y + 10);
            }

            foreach (Point p in grabberPoints)
            {
                p.Offset(-2, -2);

                e.Graphics.FillEllipse(SystemBrushes.ControlDark,
                    new Rectangle(p, new Size(3, 3)));

                p.Offset(1, 1);

                e.Graphics.FillEllipse(SystemBrushes.ControlLight,
                    new Rectangle(p, new Size(3, 3)));
            }
        }

        /// <summary>
        /// Removing the listener on close stops later Trace output from being written to this
        /// form's text box. Clearing the field makes a repeated call do nothing.
        /// </summary>
        private void XPathTestForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_tracelistener != null)
            {
                Trace.Listeners.Remove(_tracelistener);
                _tracelistener = null;
            }
        }
    }

    /// <summary>
    /// Appends trace messages to one text box. Write ignores null and empty messages, while
    /// WriteLine ignores only null, so an empty WriteLine still adds a line break.
    /// </summary>
    class TextBoxTraceListener : TraceListener
    {
        private TextBox _textBox;

        public TextBoxTraceListener(TextBox textBox)
        {
            _textBox = textBox;
        }

        public override void Write(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            _textBox.AppendText(message);
        }

        public override void WriteLine(string message)
        {
            if (message == null)
                return;

            _textBox.AppendText(message + Environment.NewLine);
        }
    }
}
