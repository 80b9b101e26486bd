/*
 * MpsMacro is a project record that holds a macro script, its description and its parameter list,
 * and gives them to the scripting engine through a nested function info whose name follows the
 * macro. The script is compiled lazily: assigning Script clears the compiled flag, and Compile
 * evaluates the script once and caches the resulting node until the script changes. The same XML
 * layout is used for standalone files (Load and Save by file name) and inside binary record
 * streams (ReadData and WriteData), where a version byte comes before it. Saving with an engine
 * also rebuilds the media references kept under this record's reference path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using DataManager;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Engine;
using PelteMex.Core;

namespace ProjectSys {
	public class MpsMacro : MpsRecord, IActionMacro {
		/// <summary>
		/// Function info for the engine that keeps only description and params itself and takes its
		/// name from the owning macro.
		/// </summary>
		protected class MpsFunctionInfo : AseFunctionInfo {
			private MpsMacro _macro;
			public string Description {
				get {
					return this._description;
				}
				set {
					this._description = value;
				}
			}
			public AseParamInfo[] Params {
				get {
					return this._params;
				}
				set {
					this._params = value;
				}
			}
			public MpsFunctionInfo(MpsMacro macro) {
				this._macro = macro;
			}
			/// <summary>
			/// The copy keeps the same owning macro, so its Name still reads from the source macro.
			/// </summary>
			public MpsFunctionInfo(MpsMacro.MpsFunctionInfo info) : base(info) {
				this._macro = info._macro;
			}
			/// <summary>
			/// The name is not stored here, so renaming the macro is seen by the engine without
			/// updating this object.
			/// </summary>
			public override string Name {
				get {
					return this._macro.Name;
				}
			}
			public MpsMacro.MpsFunctionInfo Clone() {
				return new MpsMacro.MpsFunctionInfo(this);
			}
		}
		protected const byte _currentVersion = 1;
		protected const string XmlNode_Macro = "macro";
		protected const string XmlNode_Script = "script";
		protected const string XmlNode_Param = "param";
		protected const string XmlAttr_Name = "name";
		protected const string XmlAttr_Description = "desc";
		protected const string XmlNode_Tag = "tag";
		/// <summary>
		/// True once Compile has evaluated the current script; _execNode can still be null if
		/// evaluation returned nothing.
		/// </summary>
		protected bool _didCompile;
		protected AstNode _execNode;
		protected string _script;
		protected MpsMacro.MpsFunctionInfo _functionInfo;
		public AseFunctionInfo FunctionInfo {
			get {
				return this._functionInfo;
			}
		}
		public AseParamInfo[] Params {
			get {
				return this._functionInfo.Params;
			}
		}
		public string Description {
			get {
				return this._functionInfo.Description;
			}
		}
		public string Script {
			get {
				return this._script;
			}
			set {
				this._script = value;
				// Clearing the flag makes the next Compile call evaluate the new text instead of
				// returning the old node.
				this._didCompile = false;
			}
		}
		public MpsMacro() : this(null, null, null) {
		}
		public MpsMacro(string name, string description, string script) : base(name) {
			this._functionInfo = new MpsMacro.MpsFunctionInfo(this);
			this._functionInfo.Description = description;
			this.Script = script;
			// Params starts as an empty array, so Save and Params have a list to work on before
			// any are set.
			this._functionInfo.Params = new AseParamInfo[0];
		}
		public MpsMacro(string name, string description, string script, string[] paramNames) : this(name, description, script) {
			// With null names the empty parameter list from the chained constructor is kept;
			// otherwise each name becomes a parameter with no type or description.
			if (paramNames == null) {
				return;
			}
			this._functionInfo.Params = new AseParamInfo[paramNames.Length];
			for (int i = 0; i < paramNames.Length; i++) {
				this._functionInfo.Params[i] = new AseParamInfo(null, null, paramNames[i], null, false);
			}
		}
		/// <summary>
		/// Returns null when the file has no top-level macro element or when any exception is
		/// thrown while reading; loading as an import lets the file's name attribute rename the
		/// record.
		/// </summary>
		public static MpsMacro Load(string fileName) {
			MpsMacro mpsMacro = new MpsMacro();
			try {
				using (XmlReader xmlReader = XmlReader.Create(fileName)) {
					XPathDocument xPathDocument = new XPathDocument(xmlReader);
					XPathNavigator xPathNavigator = xPathDocument.CreateNavigator().SelectSingleNode("macro");
					if (xPathNavigator == null) {
						return null;
					}
					mpsMacro.Load(xPathNavigator, true);
					return mpsMacro;
				}
			} catch {
			}
			return null;
		}
		public bool Save(string fileName) {
			try {
				XmlWriter xmlWriter = XmlHelper.CreateWriter(fileName);
				bool result = this.Save(xmlWriter);
				xmlWriter.Close();
				return result;
			} catch {
			}
			return false;
		}
		public void Set(string name, string description, AseParamInfo[] info) {
			this._functionInfo.Description = description;
			this._functionInfo.Params = info;
			this.Rename(name);
		}
		/// <summary>
		/// With a null evaluator, or when the script is already compiled, the cached node is
		/// returned unchanged, which may be null.
		/// </summary>
		public AstNode Compile(AseEvaluator eval) {
			if (eval != null && !this._didCompile) {
				AstScriptBlock astScriptBlock = eval.EvaluateScript(this._script);
				if (astScriptBlock != null) {
					// The script block is labelled with the prototype without types, for example a
					// name followed by its parameter names.
					astScriptBlock.ScriptName = this.GetPrototypeString(false);
				}
				this._execNode = astScriptBlock;
				this._didCompile = true;
			}
			return this._execNode;
		}
		public string GetPrototypeString(bool includeTypes) {
			return this._functionInfo.GetPrototypeString(includeTypes);
		}
		/// <summary>
		/// Walks up the first-parent chain and returns the nearest MpsFolder that is not an
		/// MpsSystemFolder, or null when none is found.
		/// </summary>
		public MpsFolder GetContainingFolder() {
			DataFolder dataFolder = this.FirstParent;
			while (dataFolder != null) {
				if (dataFolder is MpsFolder && !(dataFolder is MpsSystemFolder)) {
					return (MpsFolder)dataFolder;
				}
				dataFolder = dataFolder.FirstParent;
			}
			return null;
		}
		public override int ObjectTypeID {
			get {
				return 1032;
			}
		}
		public bool Save(AseEngine engine, AseEvaluator evaluator) {
			// References are rebuilt only after the base save succeeds.
			if (!base.Save()) {
				return false;
			}
			this.ResetReferences(engine, evaluator);
			return true;
		}
		/// <summary>
		/// This overload counts references from the raw script text through the context, and does
		/// nothing without a context or media manager.
		/// </summary>
		public void ResetReferences(MpsContext context) {
			if (context == null || context.MediaManager == null) {
				return;
			}
			string refPath = this.GetRefPath();
			context.MediaManager.RemoveReferenceBranch(refPath);
			context.IncrementScriptReferences(this._script, refPath);
			context.MediaManager.CommitReferences();
		}
		public void ResetReferences(AseEngine engine, AseEvaluator evaluator) {
			MpsManager mpsManager = base.DataManager as MpsManager;
			if (mpsManager == null) {
				return;
			}
			MpsMediaCacheManager mediaManager = mpsManager.MediaManager;
			if (mediaManager == null) {
				return;
			}
			// Compiling first makes _execNode match the current script before references are
			// counted from it.
			this.Compile(evaluator);
			string refPath = this.GetRefPath();
			// The old branch is removed before counting so references from an earlier script do
			// not remain; the commit comes last.
			mediaManager.RemoveReferenceBranch(refPath);
			MpsContext.IncrementScriptReferences(mediaManager, engine, this._execNode, refPath);
			mediaManager.CommitReferences();
		}
		public override bool CopyOrClone(DataRecord srcRecord, bool bCopy) {
			MpsMacro mpsMacro = srcRecord as MpsMacro;
			if (mpsMacro == null) {
				return false;
			}
			if (!base.CopyOrClone(srcRecord, bCopy)) {
				return false;
			}
			this._script = mpsMacro._script;
			// Function info is rebuilt for this record so its name follows this record and edits
			// to this copy's description or params do not change the source.
			this._functionInfo = new MpsMacro.MpsFunctionInfo(this);
			this._functionInfo.Description = mpsMacro._functionInfo.Description;
			this._functionInfo.Params = mpsMacro._functionInfo.Params;
			// The compiled node belongs to the source, so it is dropped and the copied script
			// compiles on first use.
			this._didCompile = false;
			this._execNode = null;
			return true;
		}
		public override bool ReadData(BinaryReader reader) {
			if (!base.ReadData(reader)) {
				return false;
			}
			// The version byte written by WriteData is read and discarded before the XML body.
			reader.ReadByte();
			return MpsRecord.LoadXml(reader.BaseStream, new MpsRecord.XmlLoad(this.Load));
		}
		public override bool WriteData(BinaryWriter writer) {
			if (!base.WriteData(writer)) {
				return false;
			}
			writer.Write(_currentVersion);
			return MpsRecord.SaveXml(writer.BaseStream, new MpsRecord.XmlSave(this.Save));
		}
		public bool Load(XPathNavigator node, bool import) {
			if (import) {
				// An empty or missing name attribute leaves the record's current name in place.
				string attribute = node.GetAttribute("name", string.Empty);
				if (!string.IsNullOrEmpty(attribute)) {
					this.Rename(attribute);
				}
			}
			return this.Load(node);
		}
		/// <summary>
		/// Child elements are matched as script or param ignoring case, and others are skipped; the
		/// params are replaced by those found, so a macro with no param elements ends with an empty
		/// list, while a missing script element leaves the script as it was.
		/// </summary>
		protected bool Load(XPathNavigator node) {
			XPathNavigator xPathNavigator = node.CreateNavigator();
			List<AseParamInfo> list = new List<AseParamInfo>();
			this._functionInfo.Description = xPathNavigator.GetAttribute("desc", string.Empty);
			XPathNodeIterator xPathNodeIterator = xPathNavigator.SelectChildren(XPathNodeType.Element);
			while (xPathNodeIterator.MoveNext()) {
				XPathNavigator current = xPathNodeIterator.Current;
				string name = current.Name;
				if (string.Equals(name, "script", StringComparison.OrdinalIgnoreCase)) {
					this.Script = XmlHelper.ReadCData(current, string.Empty);
				} else {
					if (string.Equals(name, "param", StringComparison.OrdinalIgnoreCase)) {
						list.Add(this.LoadParam(current));
					}
				}
			}
			this._functionInfo.Params = list.ToArray();
			return true;
		}
		public bool Save(XmlWriter writer) {
			writer.WriteStartElement("macro");
			// A new GUID is written on every save, so saving twice gives different ItemID values;
			// Load does not read this attribute.
			writer.WriteAttributeString("ItemID", Guid.NewGuid().ToString());
			writer.WriteAttributeString("name", this.Name);
			writer.WriteAttributeString("desc", this._functionInfo.Description);
			// Params are written before the script element; Load accepts children in any order.
			for (int i = 0; i < this._functionInfo.Params.Length; i++) {
				this.SaveParam(writer, this._functionInfo.Params[i]);
			}
			XmlHelper.WriteCData(writer, "script", this.Script);
			writer.WriteEndElement();
			return true;
		}
		protected AseParamInfo LoadParam(IXPathNavigable node) {
			XPathNavigator xPathNavigator = node.CreateNavigator();
			string attribute = xPathNavigator.GetAttribute("name", string.Empty);
			string attribute2 = xPathNavigator.GetAttribute("desc", string.Empty);
			// Loaded parameters are typed as object, since the XML stores only name and
			// description.
			return new AseParamInfo(typeof(object), null, attribute, attribute2);
		}
		protected void SaveParam(XmlWriter writer, AseParamInfo param) {
			writer.WriteStartElement("param");
			writer.WriteAttributeString("name", param.Name);
			writer.WriteAttributeString("desc", param.Description);
			writer.WriteEndElement();
		}
		/// <summary>
		/// Explicit interface members let the action layer read name and description without the
		/// record's own API.
		/// </summary>
		string IActionMacro.Name {
			get {
				return this.Name;
			}
		}
		string IActionMacro.Description {
			get {
				return this._functionInfo.Description;
			}
		}
	}
}
