/*
 * Turns script syntax trees into one of two outputs: editor line chunks, made of coloured text
 * pieces and editable parameter slots, or plain text. It also builds empty template lines for
 * functions and built-in statements. GenNodeCode is a single recursive dispatcher: it writes
 * variables, literals, operators and groups itself, and hands statements to the nested generator
 * objects, which call back into the protected Append and Gen methods. Init fixes the mode and
 * resets all working fields. Each public entry calls it before and after, so that state lasts only
 * for one call. Node flags drive layout: NewLine opens a line, and Outdent, Outdent2 and
 * IndentNext move the indent level.
 */
using System;
using System.Collections.Generic;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Compiler;
using PelteMex.AseActionCommon;
using System.Drawing;
using PelteMex.AtlasCore.AseCodeEditor.CodeGen;


namespace PelteMex.AseCodeGenerator
{
    public class AseCodeGen
    {


        // generate code lines
        public List<CodeLineChunk> GenCodeLines(AstNode node)
        {
            if (node == null)
                return null;
            Init(false);
            // This must be set after Init, which nulls it; AddLine appends lines to the list only
            // while it exists.
            _lineList = new List<CodeLineChunk>();
            // Walks the node and its Next siblings; only nodes flagged NewLine open a new entry in
            // the list.
            GenBlockCode(node);
            // Captured before the closing Init, which nulls the field.
            List<CodeLineChunk> tmp = _lineList;
            Init(false);
            return tmp;
        }
        // generate code text
        public string GenCodeText(AstNode node, bool outputEmptyTextParam)
        {
            if (node == null)
                return null;
            Init(true);
            // Init resets this flag to true, so the caller's value has to be stored after it.
            _outputEmptyTextParam = outputEmptyTextParam;
            // In text mode AddLine writes nothing, so the statements of a block come out back to
            // back; line breaks and indentation come only from the list overload.
            GenNodeCode(node);
            string tmp = _string.ToString();
            Init(false);
            return tmp;
        }
        public string GenCodeText(List<CodeLineChunk> lineList)
        {
            if (lineList == null)
                return null;
            // Passes Count as the end index; the range overload treats it as inclusive and clamps
            // it to Count - 1.
            return GenCodeText(lineList, 0, lineList.Count);
        }
        public string GenCodeText(List<CodeLineChunk> lineList, int fromIdx, int toIdx)
        {
            if (lineList == null)
                return null;
            Init(true);
            // Both ends are inclusive and clamped. With 5 lines, fromIdx -1 and toIdx 5 become 0
            // and 4. When fromIdx is greater than toIdx, the loop never runs and the result is an
            // empty string.
            if (fromIdx < 0)
                fromIdx = 0;
            if (toIdx > lineList.Count - 1)
                toIdx = lineList.Count - 1;
            for (int i = fromIdx; i <= toIdx; i++)
            {
                _curLine = lineList[i];
                _curChunk = _curLine;
                // Indentation is written as spaces, for example IndentCount 2 with _tabSize 4
                // gives 8 spaces.
                if (_curLine.IndentCount > 0)
                    _string.Append(' ', _curLine.IndentCount * _tabSize);
                // Only the line's own node is written, and a line break follows every line, the
                // last one included.
                GenNodeCode(_curLine.Node);
                // LINEBREAK
                _string.AppendLine();
            }
            string tmp = _string.ToString();
            Init(false);
            return tmp;
        }
        // generate a code line
        public CodeLineChunk GenCodeLine(AstNode node)
        {
            if (node == null)
                return null;
            Init(false);
            // No line list exists here, so all chunks are added to this one line.
            _curLine = new CodeLineChunk(node, null);
            _curChunk = _curLine;
            GenNodeCode(node);
            CodeLineChunk tmp = _curLine;
            Init(false);
            return tmp;
        }
        public CodeLineChunk CreateCodeLineChunk(AseFunctionInfo funcInfo, ActionFlags flags)
        {
            if (funcInfo == null)
                return null;
            CodeLineChunk line = null;
            // Function or Macro flags build a call template; otherwise the Builtin flag lets the
            // item build its own template; with neither flag, null is returned.
            if ((flags & ActionFlags.Function) != 0 || (flags & ActionFlags.Macro) != 0)
                line = _functionCode.CreateCodeLine(this, funcInfo);
            else
                if ((flags & ActionFlags.Builtin) != 0)
                    line = (funcInfo as CodeGenItem).CreateCodeLine(this);
            // Clears the working fields that BeginLine left set; the built line survives in the
            // local.
            Init(false);
            return line;
        }

        public CodeParamChunk CreateCodeParamChunk(AstNode node, AseParamInfo param, bool appendSpace)
        {
            if (node == null)
                return null;
            Init(false);
            // Because _curParam is set for the whole run, GenParamCode writes nested parameters
            // inline inside this chunk instead of opening new chunks.
            _curParam = new CodeParamChunk(node, param, appendSpace);
            _curChunk = _curParam;
            GenNodeCode(node);
            CodeParamChunk tmp = _curParam;
            Init(false);
            return tmp;
        }

        /// <summary>
        /// Resets all working state through Init(false), then makes a fresh line the target of
        /// AppendText; the tag is stored on the line.
        /// </summary>
        protected CodeLineChunk BeginLine(AstNode node, object tag)
        {
            Init(false);
            _curChunk = _curLine = new CodeLineChunk(node, tag);
            return _curLine;
        }
        protected void AppendText(string text, Color color, FontStyle style, bool appendSpace)
        {
            // Text mode writes the text plus at most one space. Chunk mode adds a styled text
            // chunk to the current chunk, which is the line or the open parameter, and only passes
            // the space flag along.
            if (_rawText)
            {
                _string.Append(text);
                if (appendSpace)
                    _string.Append(" ");
            }
            else
                _curChunk.Children.Add(new CodeTextChunk(text, color, style, appendSpace));
        }
        protected void AppendNewParam(AseParamInfo param, bool appendSpace)
        {
            // Adds a new empty AstNode under the line's node and binds a parameter chunk to it,
            // which gives the template an empty editable slot.
            _curLine.Children.Add(new CodeParamChunk(_curLine.Node.Children.Add(new AstNode()), param, appendSpace));
        }
        protected void AppendParam(AstNode node, AseParamInfo param, bool appendSpace)
        {
            // Attaches the node under the line's node, fills the chunk from it, then points
            // _curChunk back at the line so later text lands on the line again.
            _curParam = new CodeParamChunk(_curLine.Node.Children.Add(node), param, appendSpace);
            _curLine.Children.Add(_curParam);
            _curChunk = _curParam;
            GenNodeCode(node);
            _curParam = null;
            _curChunk = _curLine;
        }
        protected void AppendComment(AstComment node, AseParamInfo param, bool appendSpace)
        {
            if (_rawText)
            {
                // A null comment node writes nothing but the optional space.
                _string.Append((node != null) ? node.Comment : "");
                if (appendSpace)
                    _string.Append(" ");
            }
            else
                _curLine.Children.Add(new CodeParamChunk(node, param, appendSpace));
        }
        protected void GenLineCode(AstNode node)
        {
            if (node == null)
                return;
            // The outdent is applied before AddLine, so the line itself sits one or two levels
            // lower. IndentNext is applied after, so only the following lines move in. Example: IF
            // at 0 sets 1 for its body, ELSEIF drops to 0 and sets 1 again, END drops back to 0.
            if (node.HasFlag(AstFlag.Outdent))
                _curIndent--;
            else if (node.HasFlag(AstFlag.Outdent2))
                _curIndent -= 2;
            if (node.HasFlag(AstFlag.NewLine))
                AddLine(node);
            if (node.HasFlag(AstFlag.IndentNext))
                _curIndent++;
            GenNodeCode(node);
        }
        protected void GenParamCode(AstNode node, AseParamInfo param, bool appendSpace)
        {
            // Parameter chunks never nest. In text mode, or when a parameter is already open, the
            // node is written inline, and appendSpace becomes a real space only in text mode.
            if (_rawText || _curParam != null)
            {
                GenNodeCode(node);
                if (_rawText && appendSpace)
                    AppendText(" ", AstNode.DefaultColor, FontStyle.Regular, false);
                return;
            }
            // Opens a parameter chunk on the current line and restores the line as the target once
            // the node is written.
            _curParam = new CodeParamChunk(node, param, appendSpace);
            _curLine.Children.Add(_curParam);
            _curChunk = _curParam;
            GenNodeCode(node);
            _curParam = null;
            _curChunk = _curLine;
        }
        protected void GenChildrenCode(AstNode node)
        {
            // The children are walked as a block from the first one, so each child goes through
            // GenLineCode and can open its own line.
            if (node.NumChildren > 0)
                GenBlockCode(node.Children.First);
        }

        private void Init(bool isText)
        {
            _rawText = isText;
            _outputEmptyTextParam = true;
            _curParam = null;
            _curChunk = null;
            _curLine = null;
            _curIndent = 0;
            _lineList = null;
            // Text mode starts a new builder with an initial capacity of 1000 characters; chunk
            // mode has no builder.
            if (_rawText)
                _string = new System.Text.StringBuilder(1000);
            else
                _string = null;
        }
        private void SetLineData(object data)
        {
            // Does nothing when no line is current, for example in GenCodeText(node).
            if (_curLine != null)
                _curLine.Tag = data;
        }
        private void AddLine(AstNode node)
        {
            // if this is a text generator, just ignore this
            if (!_rawText)
            {
                // The new line takes the indent level that is current at that moment and becomes
                // the target of the following text.
                _curLine = new CodeLineChunk(node, null);
                _curLine.IndentCount = _curIndent;
                if (_lineList != null)
                {
                    // if we are adding lines after a line
                    if (_afterLine != null)
                    {
                        // Inserts right after _afterLine and then moves _afterLine forward, so
                        // that several new lines keep their order.
                        _lineList.Insert(_lineList.IndexOf(_afterLine) + 1, _curLine);
                        _afterLine = _curLine;
                    }
                    else // else just add the line to the end
                        _lineList.Add(_curLine);
                }
                _curChunk = _curLine;
            }
        }
        private void GenBlockCode(AstNode node)
        {
            while (node != null)
            {
                GenLineCode(node);
                node = node.Next;
            }
        }
        private void GenNodeCode(AstNode node)
        {
            if (node == null)
                return;
            // A group flag wraps any node type in parentheses, so the node's own text goes between
            // them.
            if (node.HasFlag(AstFlag.IsGroup))
                AppendText("(", AstNode.DelimiterColor, FontStyle.Regular, false);
            if (node.Type == AstType.None)
            {
                // In text mode an empty node writes the single 'þ' character when
                // _outputEmptyTextParam allows it; chunk mode writes nothing, which leaves the
                // slot empty.
                if (_rawText && _outputEmptyTextParam == true)
                    AppendText(new string('þ', 1), AstNode.DelimiterColor, FontStyle.Regular, false);
            }
            else if (node.Type == AstType.Function)
                _functionCode.GenCode(this, node);
            else if (node.Type == AstType.None || node.Type == AstType.ScriptBlock)
                GenChildrenCode(node);
            else if (node.Type == AstType.If)
                _ifCode.GenCode(this, node);
            else if (node.Type == AstType.ElseIf)
                _elseIfCode.GenCode(this, node);
            else if (node.Type == AstType.Else)
                _elseCode.GenCode(this, node);
            else if (node.Type == AstType.Loop)
            {
                AstLoop loop = node as AstLoop;
                // Only While and SimpleFor loops produce output; any other loop type writes
                // nothing.
                if (loop.LoopType == AstLoopType.While)
                    _whileLoopCode.GenCode(this, node);
                else if (loop.LoopType == AstLoopType.SimpleFor)
                    _forLoopCode.GenCode(this, node);
            }
            else if (node.Type == AstType.Random)
                _randomCode.GenCode(this, node);
            else if (node.Type == AstType.Option)
                _optionCode.GenCode(this, node);
            else if (node.Type == AstType.Assignment)
            {
                AstAssignment assignment = node as AstAssignment;
                // Only variable targets are written, with the keyword of their scope; any other
                // target writes nothing for the whole assignment.
                if (assignment.TargetNode != null)
                {
                    AstVariable variable = assignment.TargetNode as AstVariable;
                    if (variable != null)
                    {
                        if (variable.ExplicitScope == AstVariableScope.Default)
                            _varCode.GenCode(this, node);
                        else
                            if (variable.ExplicitScope == AstVariableScope.Local)
                                _localCode.GenCode(this, node);
                            else if (variable.ExplicitScope == AstVariableScope.Global)
                                _globalCode.GenCode(this, node);
                    }
                }
            }
            else if (node.Type == AstType.FlowControl)
            {
                AstFlowControl flowCtrl = node as AstFlowControl;
                // Only Break, Continue and Return are handled; any other flow-control type writes
                // nothing.
                if (flowCtrl.FlowControlType == AstFlowControlType.Break)
                    _breakCode.GenCode(this, node);
                else if (flowCtrl.FlowControlType == AstFlowControlType.Continue)
                    _continueCode.GenCode(this, node);
                else if (flowCtrl.FlowControlType == AstFlowControlType.Return)
                    _returnCode.GenCode(this, node);
            }
            else if (node.Type == AstType.End)
                _endCode.GenCode(this, node);
            else if (node.Type == AstType.Comment)
                _commentCode.GenCode(this, node);
            else if (node.Type == AstType.Variable)
            {
                AstVariable variable = node as AstVariable;
                // A regular variable writes its name in italics. A dynamic one writes its name
                // expression in braces, and writes no name when NameNode is null. The indexes
                // follow in either case, for example x[i][j].
                if (variable.VarType == AstVariableType.Regular)
                    AppendText(variable.Name, node.Color, FontStyle.Italic, false);
                else if (variable.VarType == AstVariableType.Dynamic && variable.NameNode != null)
                {
                    AppendText("{", AstNode.DelimiterColor, FontStyle.Regular, false);
                    GenNodeCode(variable.NameNode);
                    AppendText("}", AstNode.DelimiterColor, FontStyle.Regular, false);
                }
                // The second index is written only when there is a first one.
                if (variable.FirstIndexNode != null)
                {
                    AppendText("[", AstNode.DelimiterColor, FontStyle.Regular, false);
                    GenNodeCode(variable.FirstIndexNode);
                    if (variable.SecondIndexNode != null)
                    {
                        AppendText("][", AstNode.DelimiterColor, FontStyle.Regular, false);
                        GenNodeCode(variable.SecondIndexNode);
                    }
                    AppendText("]", AstNode.DelimiterColor, FontStyle.Regular, false);
                }
            }
            else if (node.Type == AstType.Literal)
            {
                AstLiteral literal = node as AstLiteral;
                if (literal.LiteralType == AstLiteralType.String)
                {
                    // String literals are quoted and escaped through the tokenizer, and a null
                    // string is written as "". Every other literal writes its text as it is.
                    AppendText("\"", node.Color, FontStyle.Regular, false);
                    string text = node.NodeString;
                    if (text == null)
                        text = "";
                    AppendText(AseTokenizer.EscapeString(text, 0, text.Length), node.Color, FontStyle.Regular, false);
                    AppendText("\"", node.Color, FontStyle.Regular, false);
                }
                else
                    AppendText(node.NodeString, node.Color, FontStyle.Regular, false);
            }
            else if (node.Type == AstType.Operator)
            {
                AstOperator oper = node as AstOperator;
                if (oper.OpType == AstOperatorType.Prefix)
                {
                    // A prefix operator writes its symbol and then the operand; a postfix operator
                    // writes the operand first. Missing operands are skipped, but the symbol is
                    // still written.
                    AppendText(node.NodeString, node.Color, FontStyle.Regular, false);
                    AstPrefixOperator prefix = node as AstPrefixOperator;
                    if (prefix.TargetNode != null)
                        GenNodeCode(prefix.TargetNode);
                }
                else if (oper.OpType == AstOperatorType.Postfix)
                {
                    AstPostfixOperator postfix = node as AstPostfixOperator;
                    if (postfix.TargetNode != null)
                        GenNodeCode(postfix.TargetNode);
                    AppendText(node.NodeString, node.Color, FontStyle.Regular, false);
                }
                else if (oper.OpType == AstOperatorType.Binary)
                {
                    AstBinaryOperator binaryOper = node as AstBinaryOperator;
                    if (binaryOper.LhNode != null)
                        GenNodeCode(binaryOper.LhNode);
                    // Binary operators get one space on each side, so a, + and b give "a + b".
                    AppendText(" " + node.NodeString + " ", node.Color, FontStyle.Regular, false);
                    if (binaryOper.RhNode != null)
                        GenNodeCode(binaryOper.RhNode);
                }
            }
            if (node.HasFlag(AstFlag.IsGroup))
                AppendText(")", AstNode.DelimiterColor, FontStyle.Regular, false);
        }

        #region Code Gens

        #region FunctionCode
        /// <summary>
        /// Writes function calls. It is not a CodeGenItem, so the constructor keeps it outside
        /// _codeItems, and it looks up parameter details in the function store.
        /// </summary>
        public class FunctionCode : ICodeGenItem
        {
            public string Name { get { return null; } }
            public AstType NodeType { get { return AstType.Function; } }
            public object NodeSubType { get { return null; } }

            public FunctionCode(IAseFunctionInfoStore funcStore)
            {
                _funcStore = funcStore;
            }
            public void GenCode(AseCodeGen gen, AstNode node)
            {
                AstFunction funcNode = node as AstFunction;
                if (funcNode == null)
                    return;
                // The name is written in italics and is followed by the parenthesised,
                // comma-separated arguments.
                gen.AppendText(node.NodeString, node.Color, FontStyle.Italic, false);
                gen.AppendText("(", AstNode.DelimiterColor, FontStyle.Regular, false);
                if (funcNode.NumChildren > 0)
                {
                    // The lookup uses the name and the argument count, and its result, possibly
                    // null, is stored as the line's tag. When the lookup gives null, every
                    // argument gets a null parameter.
                    AseFunctionInfo info = _funcStore.FindFunction(node.NodeString, node.NumChildren);
                    gen.SetLineData(info);
                    int paramIdx = 0;
                    int paramOffset = 0;
                    // For a context function each argument is shifted by one parameter, so the
                    // first argument is described by Params[1].
                    if (info != null && info.IsContextFunc)
                        paramOffset = 1;
                    AstNode nextNode = funcNode.Children.First;
                    while (nextNode != null)
                    {
                        gen.GenParamCode(nextNode, GetParam(info, paramIdx + paramOffset), false);
                        // A comma follows every argument except the last, so three arguments give
                        // "f(a, b, c)".
                        if (paramIdx < funcNode.NumChildren - 1)
                            gen.AppendText(", ", AstNode.DelimiterColor, FontStyle.Regular, false);
                        nextNode = nextNode.Next;
                        paramIdx++;
                    }
                }
                gen.AppendText(")", AstNode.DelimiterColor, FontStyle.Regular, false);
            }
            public CodeLineChunk CreateCodeLine(AseCodeGen gen, AseFunctionInfo info)
            {
                if (gen == null || info == null)
                    return null;
                // Builds a template call from the info alone: the function name followed by one
                // empty slot per parameter.
                AstNode node = new AstFunction(info.Name);
                CodeLineChunk line = gen.BeginLine(node, info);
                gen.AppendText(node.NodeString, node.Color, FontStyle.Italic, false);
                gen.AppendText("(", AstNode.DelimiterColor, FontStyle.Regular, false);
                int numParams = info.Params.Length;
                if (numParams > 0)
                {
                    int implicitParamIdx = -1;
                    // A context function skips one implicit parameter: index 1 when ImplicitThis
                    // is set, otherwise index 0. With three parameters, that gives "f(p1, p2)" or
                    // "f(p0, p2)".
                    if (info.IsContextFunc)
                        implicitParamIdx = (info.ImplicitThis) ? 1 : 0;
                    for (int i = 0; i < numParams; i++)
                    {
                        if (i != implicitParamIdx)
                        {
                            AseParamInfo param = GetParam(info, i);
                            gen.AppendNewParam(param, false);
                            if (i < numParams - 1)
                                gen.AppendText(", ", AstNode.DelimiterColor, FontStyle.Regular, false);
                        }
                    }
                }
                gen.AppendText(")", AstNode.DelimiterColor, FontStyle.Regular, false);
                return line;
            }
            // returns null if index is out of range, or if info==null
            private AseParamInfo GetParam(AseFunctionInfo info, int paramIdx)
            {
                // Returns null for an index past the end.
                if (info == null || paramIdx >= info.Params.Length)
                    return null;
                return info.Params[paramIdx];
            }
            protected IAseFunctionInfoStore _funcStore;
        }
        #endregion

        #region CodeGenItem
        /// <summary>
        /// Describes the statement an item generates. NodeSubType is an object because it can hold
        /// a loop type, a flow-control type or a variable scope.
        /// </summary>
        public interface ICodeGenItem
        {
            string Name { get; }
            AstType NodeType { get; }
            object NodeSubType { get; }
            void GenCode(AseCodeGen gen, AstNode node);
        }

        /// <summary>
        /// Each built-in statement is also a function description. GenName, which defaults to
        /// _name, is the keyword written at the start of its template line.
        /// </summary>
        public abstract class CodeGenItem : AseFunctionInfo, ICodeGenItem
        {
            public override string Name { get { return _name; } }
            public virtual string GenName { get { return _name; } }

            public virtual AstType NodeType { get { return AstType.None; } }
            public virtual object NodeSubType { get { return null; } }

            public void GenCode(AseCodeGen gen, AstNode node)
            {
                DoGenCode(gen, node);
                // The tag goes to whichever line is current after DoGenCode, so when nested lines
                // were opened it lands on the newest of them.
                gen.SetLineData(this);
            }
            public virtual CodeLineChunk CreateCodeLine(AseCodeGen gen)
            {
                return null;
            }
            protected virtual void DoGenCode(AseCodeGen gen, AstNode node)
            {
            }

            protected string _name;
        }
        #endregion

        #region BuiltinCodeLine
        public abstract class BuiltinCodeLine : CodeGenItem
        {
            public override AstType NodeType { get { return AstType.None; } }
            public BuiltinCodeLine()
            {
                // This virtual call reaches the most derived override, so an AssignmentCode gets
                // Programming together with Variable.
                _categories = Categories;
            }
            public override ActionCategory Categories { get { return ActionCategory.Programming; } }
            public virtual AstNode CreateAstNode()
            {
                return null;
            }
            /// <summary>
            /// The keyword comes first unless it is empty. Each Verbose parameter is then written
            /// as fixed text and every other parameter as an empty slot, each one followed by a
            /// space. VarCode, for example, gives "[variable] = [value]".
            /// </summary>
            public override CodeLineChunk CreateCodeLine(AseCodeGen gen)
            {
                CodeLineChunk line = gen.BeginLine(CreateAstNode(), this);
                if (GenName != null && GenName.Length > 0)
                    gen.AppendText(GenName, AstNode.KeywordColor, FontStyle.Regular, true);
                for (int i = 0; i < _params.Length; i++)
                {
                    AseParamInfo param = _params[i];
                    if (param.Attribute != null && param.Attribute.ParamType == ActionParamType.Verbose)
                        gen.AppendText(param.Name, AstNode.DefaultColor, FontStyle.Regular, true);
                    else
                        gen.AppendNewParam(param, true);
                }
                return line;
            }
            public override string GetUID()
            {
                // For example "builtin_IF".
                return "builtin_" + _name;
            }
            /// <summary>
            /// Optional parameters open a single bracket that stays open to the end. For a, b, c, d
            /// where c and d are optional, the result is "name a b [ c d ]"; a required parameter
            /// after an optional one stays inside the bracket.
            /// </summary>
            public override string GetPrototypeString(bool includeTypes)
            {
                string result = _name;
                bool bracketOpen = false;
                for (int i = 0; i < _params.Length; i++)
                {
                    if (_params[i].IsOptional)
                    {
                        if (!bracketOpen)
                        {
                            bracketOpen = true;
                            result += " [ " + _params[i].Name;
                        }
                        else
                            result += " " + _params[i].Name;
                    }
                    else
                        result += " " + _params[i].Name;
                }
                if (bracketOpen)
                    result += " ]";
                return result;
            }
        }
        #endregion

        #region ForLoop
        public class ForLoopCode : BuiltinCodeLine
        {
            public override AstType NodeType { get { return AstType.Loop; } }
            public override object NodeSubType { get { return AstLoopType.SimpleFor; } }
            public ForLoopCode()
            {
                _name = "LOOP";
                _description = Resource.ForLoop_DescriptionKey;
                // DoGenCode reads these entries by position: 0 is the variable, 1 the FROM word, 2
                // the minimum, 3 the TO word, 4 the maximum, 5 the STEP word and 6 the step.
                // Reordering them changes the output.
                _params = new AseParamInfo[]
                {
                    new AseParamInfo(null, new ActionParam(ActionParamType.Variable), "variable", Resource.ForLoop_variable_desc),
                    new AseParamInfo(null, new ActionParam(ActionParamType.Verbose), "FROM"),
                    new AseParamInfo(null, new ActionParam(ActionParamType.Expression), "minimum", Resource.ForLoop_minimum_desc),
                    new AseParamInfo(null, new ActionParam(ActionParamType.Verbose), "TO"),
                    new AseParamInfo(null, new ActionParam(ActionParamType.Expression), "maximum", Resource.ForLoop_maximum_desc),
                    new AseParamInfo(null, new ActionParam(ActionParamType.Verbose), "STEP", "", true),
                    new AseParamInfo(null, new ActionParam(ActionParamType.Expression), "step", Resource.ForLoop_step_desc, true)
                };
            }
            public override AstNode CreateAstNode()
            {
                // The line opens a block, so the lines that follow are indented one level.
                return new AstSimpleForLoop(AstFlag.NewLine | AstFlag.IndentNext);
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                AstSimpleForLoop forNode = node as AstSimpleForLoop;
                if (forNode == null)
                    return;
                gen.AppendText(_name, node.Color, FontStyle.Regular, true);
                AstNode varNode = forNode.VarNode;
                AstNode minNode = forNode.MinNode;
                AstNode maxNode = forNode.MaxNode;
                AstNode stepNode = forNode.StepNode;
                // Each part is optional, and each keyword is written only together with its value,
                // for example "LOOP i FROM 1 TO 10 STEP 2". The step is the last part, so no space
                // follows it.
                if (varNode != null)
                    gen.GenParamCode(varNode, _params[0], true);
                if (minNode != null)
                {
                    gen.AppendText(_params[1].Name, node.Color, FontStyle.Regular, true);
                    gen.GenParamCode(minNode, _params[2], true);
                }
                if (maxNode != null)
                {
                    gen.AppendText(_params[3].Name, node.Color, FontStyle.Regular, true);
                    gen.GenParamCode(maxNode, _params[4], true);
                }
                if (stepNode != null)
                {
                    gen.AppendText(_params[5].Name, node.Color, FontStyle.Regular, true);
                    gen.GenParamCode(stepNode, _params[6], false);
                }
                if (forNode.ExecNode != null)
                    gen.GenLineCode(forNode.ExecNode);
            }
        }
        #endregion

        #region WhileLoop
        public class WhileLoopCode : BuiltinCodeLine
        {
            public override AstType NodeType { get { return AstType.Loop; } }
            public override object NodeSubType { get { return AstLoopType.While; } }
            public WhileLoopCode()
            {
                _name = "LOOP WHILE";
                _description = Resource.WhileLoop_DescriptionKey;
                _params = new AseParamInfo[]
                {
                    new AseParamInfo(null, new ActionParam(ActionParamType.Expression), "condition", Resource.WhileLoop_condition_desc)
                };
            }
            public override AstNode CreateAstNode()
            {
                return new AstWhileLoop(AstFlag.NewLine | AstFlag.IndentNext);
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                AstWhileLoop whileNode = node as AstWhileLoop;
                gen.AppendText(_name, node.Color, FontStyle.Regular, true);
                // The condition is the last item on the line, so no space follows it.
                gen.GenParamCode(whileNode.ExpressionNode, _params[0], false);
                if (whileNode.ExecNode != null)
                    gen.GenLineCode(whileNode.ExecNode);
            }
        }
        #endregion

        #region IfCode
        public class IfCode : BuiltinCodeLine
        {
            public override AstType NodeType { get { return AstType.If; } }
            public IfCode()
            {
                _name = "IF";
                _description = Resource.IF_DescriptionKey;
                Init();
            }
            /// <summary>
            /// ElseIfCode reuses this, so IF and ELSEIF both take one condition. The derived
            /// constructor calls it again after the base one, which only rebuilds the same array.
            /// </summary>
            protected void Init()
            {
                _params = new AseParamInfo[]
                {
                    new AseParamInfo(null, new ActionParam(ActionParamType.Expression), "condition", Resource.IF_condition_desc)
                };
            }
            public override AstNode CreateAstNode()
            {
                return new AstIf(AstFlag.NewLine | AstFlag.IndentNext);
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                AstIf ifNode = node as AstIf;
                gen.AppendText(_name, node.Color, FontStyle.Regular, true);
                gen.GenParamCode(ifNode.ExpressionNode, _params[0], false);
                // Each branch goes through GenLineCode, so a branch flagged NewLine starts its own
                // line instead of continuing the condition's line.
                if (ifNode.TrueNode != null)
                    gen.GenLineCode(ifNode.TrueNode);
                if (ifNode.FalseNode != null)
                    gen.GenLineCode(ifNode.FalseNode);
            }
        }
        #endregion

        #region ElseIfCode
        public class ElseIfCode : IfCode
        {
            public override AstType NodeType { get { return AstType.ElseIf; } }
            public ElseIfCode()
            {
                _name = "ELSEIF";
                _description = Resource.ELSEIF_DescriptionKey;
                Init();
            }
            public override AstNode CreateAstNode()
            {
                // Outdent followed by IndentNext puts the ELSEIF line at the IF's level and keeps
                // its body indented.
                return new AstElseIf(AstFlag.NewLine | AstFlag.Outdent | AstFlag.IndentNext);
            }
        }
        #endregion

        #region ElseCode
        public class ElseCode : BuiltinCodeLine
        {
            public override AstType NodeType { get { return AstType.Else; } }
            public ElseCode()
            {
                _name = "ELSE";
                _description = Resource.ELSE_DescriptionKey;
                _params = new AseParamInfo[0];
            }
            public override AstNode CreateAstNode()
            {
                return new AstElse(AstFlag.NewLine | AstFlag.Outdent | AstFlag.IndentNext);
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                AstElse elseNode = node as AstElse;
                // No space follows ELSE, because no parameter comes after it.
                gen.AppendText(_name, node.Color, FontStyle.Regular, false);
                if (elseNode.ExecNode != null)
                    gen.GenLineCode(elseNode.ExecNode);
            }
        }
        #endregion

        #region EndCode
        public class EndCode : BuiltinCodeLine
        {
            public override AstType NodeType { get { return AstType.End; } }
            public EndCode()
            {
                _name = "END";
                _description = Resource.END_DescriptionKey;
                _params = new AseParamInfo[0];
            }
            public override AstNode CreateAstNode()
            {
                // END only outdents and opens no block.
                return new AstEnd(AstFlag.NewLine | AstFlag.Outdent);
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                gen.AppendText(_name, node.Color, FontStyle.Regular, false);
            }
        }
        #endregion

        #region FlowControlCode
        public abstract class FlowControlCode : BuiltinCodeLine
        {
            public override AstType NodeType { get { return AstType.FlowControl; } }

            public FlowControlCode()
            {
                // Flow-control statements take no parameters by default; ReturnCode replaces this
                // array with its optional value.
                _params = new AseParamInfo[0];
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                gen.AppendText(_name, node.Color, FontStyle.Regular, false);
            }
        }
        #endregion

        #region BreakCode
        public class BreakCode : FlowControlCode
        {
            public override object NodeSubType { get { return AstFlowControlType.Break; } }
            public BreakCode()
            {
                _name = "BREAK";
                _description = Resource.BREAK_DescriptionKey;
            }
            public override AstNode CreateAstNode()
            {
                return new AstBreak(AstFlag.NewLine);
            }
        }
        #endregion

        #region ContinueCode
        public class ContinueCode : FlowControlCode
        {
            public override object NodeSubType { get { return AstFlowControlType.Continue; } }
            public ContinueCode()
            {
                _name = "CONTINUE";
                _description = Resource.CONTINUE_DescriptionKey;
            }
            public override AstNode CreateAstNode()
            {
                return new AstContinue(AstFlag.NewLine);
            }
        }
        #endregion

        #region ReturnCode
        public class ReturnCode : FlowControlCode
        {
            public override object NodeSubType { get { return AstFlowControlType.Return; } }
            public ReturnCode()
            {
                _name = "RETURN";
                _description = Resource.RETURN_DescriptionKey;
                _params = new AseParamInfo[]
                {
                    new AseParamInfo(null, new ActionParam(ActionParamType.Expression), "value", Resource.RETURN_value_desc, true)
                };
            }
            public override AstNode CreateAstNode()
            {
                return new AstReturn(AstFlag.NewLine);
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                AstReturn returnNode = node as AstReturn;
                // A space follows RETURN only when a value will be written after it.
                gen.AppendText(_name, node.Color, FontStyle.Regular, (returnNode.ValueNode != null));
                if (returnNode.ValueNode != null)
                    gen.GenParamCode(returnNode.ValueNode, _params[0], false);
            }
        }
        #endregion

        #region RandomCode
        public class RandomCode : BuiltinCodeLine
        {
            public override AstType NodeType { get { return AstType.Random; } }
            public RandomCode()
            {
                _name = "RANDOM";
                _description = Resource.RANDOM_DescriptionKey;
                _params = new AseParamInfo[0];
            }
            public override AstNode CreateAstNode()
            {
                return new AstRandom(AstFlag.NewLine | AstFlag.IndentNext);
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                gen.AppendText(_name, node.Color, FontStyle.Regular, false);
                // The keyword stands alone on its line, and the children are generated as a block
                // of lines beneath it.
                gen.GenChildrenCode(node);
            }
        }
        #endregion

        #region OptionCode
        public class OptionCode : BuiltinCodeLine
        {
            public override AstType NodeType { get { return AstType.Option; } }
            public OptionCode()
            {
                _name = "OPTION";
                _description = Resource.OPTION_DescriptionKey;
                _params = new AseParamInfo[0];
            }
            public override AstNode CreateAstNode()
            {
                return new AstOption(AstFlag.NewLine | AstFlag.IndentNext);
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                gen.AppendText(_name, node.Color, FontStyle.Regular, false);
                gen.GenChildrenCode(node);
            }
        }
        #endregion

        #region AssignmentCode
        public class AssignmentCode : BuiltinCodeLine
        {
            public override AstType NodeType { get { return AstType.Assignment; } }
            public AssignmentCode()
            {
                // DoGenCode reads these by position: the target, the "=" word and the value.
                _params = new AseParamInfo[]
                {
                    new AseParamInfo(null, new ActionParam(ActionParamType.Variable), "variable", Resource.variable_variable_desc),
                    new AseParamInfo(null, new ActionParam(ActionParamType.Verbose), "=", "", true),
                    new AseParamInfo(null, new ActionParam(ActionParamType.Expression), "value", Resource.variable_value_desc, true)
                };
            }
            public override ActionCategory Categories { get { return base.Categories | ActionCategory.Variable; } }
            public override AstNode CreateAstNode()
            {
                return new AstAssignment(AstFlag.NewLine);
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                AstAssignment assignmentNode = node as AstAssignment;
                if (assignmentNode.TargetNode != null)
                {
                    // The scope keyword is written only for a variable target with a non-empty
                    // _name, so VarCode gives "x = 1" and LocalCode gives "LOCAL x = 1". The "="
                    // is written even when there is no target or value.
                    if (assignmentNode.TargetNode is AstVariable && _name != null && _name.Length > 0)
                        gen.AppendText(_name, AstNode.KeywordColor, FontStyle.Regular, true);
                    gen.GenParamCode(assignmentNode.TargetNode, _params[0], true);
                }
                gen.AppendText(_params[1].Name, AstNode.OperatorColor, FontStyle.Regular, true);
                if (assignmentNode.ExpressionNode != null)
                    gen.GenParamCode(assignmentNode.ExpressionNode, _params[2], false);
            }
        }
        #endregion

        #region VarCode
        public class VarCode : AssignmentCode
        {
            public override object NodeSubType { get { return AstVariableScope.Default; } }
            public VarCode()
            {
                // With an empty name, neither the generated code nor the template line starts with
                // a keyword.
                _name = "";
                _description = Resource.variable_DescriptionKey;
            }
        }
        #endregion

        #region LocalCode
        public class LocalCode : AssignmentCode
        {
            public override object NodeSubType { get { return AstVariableScope.Local; } }
            public LocalCode()
            {
                _name = "LOCAL";
                _description = Resource.LOCAL_DescriptionKey;
            }
        }
        #endregion

        #region GlobalCode
        /// <summary>
        /// GLOBAL variable = value: the variable goes to the shared variables even when a local of
        /// that name exists.
        /// </summary>
        public class GlobalCode : AssignmentCode
        {
            public override object NodeSubType { get { return AstVariableScope.Global; } }
            public GlobalCode()
            {
                // The description is a literal string, while the other items use resource keys.
                _name = "GLOBAL";
                _description = "Create a Global Variable and assign a value";
            }
        }
        #endregion

        #region CommentCode
        public class CommentCode : BuiltinCodeLine
        {
            public override string GenName { get { return "'"; } }
            public override AstType NodeType { get { return AstType.Comment; } }
            public CommentCode()
            {
                _name = "COMMENT";
                _description = Resource.COMMENT_DescriptionKey;
                _params = new AseParamInfo[]
                {
                    new AseParamInfo(null, new ActionParam(ActionParamType.PlainText), "comment", Resource.COMMENT_comment_desc)
                };
            }
            public override AstNode CreateAstNode()
            {
                return new AstComment(null, AstFlag.NewLine);
            }
            public override CodeLineChunk CreateCodeLine(AseCodeGen gen)
            {
                // The template is an apostrophe followed by a single comment slot bound to a new
                // comment node with no text.
                AstComment node = new AstComment(null, AstFlag.NewLine);
                CodeLineChunk line = gen.BeginLine(node, this);
                gen.AppendText("'", AstNode.DelimiterColor, FontStyle.Regular, true);
                gen.AppendComment(node, _params[0], false);
                return line;
            }
            protected override void DoGenCode(AseCodeGen gen, AstNode node)
            {
                // In text mode this gives an apostrophe, a space and the comment text.
                gen.AppendText("'", AstNode.DelimiterColor, FontStyle.Regular, true);
                AstComment commentNode = node as AstComment;
                gen.AppendComment(commentNode, _params[0], false);
            }
        }
        #endregion

        #endregion
        #region Fields

        /// <summary>
        /// The store that FunctionCode also receives for looking up parameters.
        /// </summary>
        protected IAseFunctionInfoStore _funcStore;
        /// <summary>
        /// Holds one instance of each built-in statement item; FunctionCode is not included.
        /// </summary>
        protected List<CodeGenItem> _codeItems;
        /// <summary>
        /// Number of spaces written per indent level in text output.
        /// </summary>
        protected int _tabSize;

        protected FunctionCode _functionCode;
        protected ForLoopCode _forLoopCode;
        protected WhileLoopCode _whileLoopCode;
        protected IfCode _ifCode;
        protected ElseIfCode _elseIfCode;
        protected ElseCode _elseCode;
        protected EndCode _endCode;
        protected BreakCode _breakCode;
        protected ContinueCode _continueCode;
        protected ReturnCode _returnCode;
        protected RandomCode _randomCode;
        protected OptionCode _optionCode;
        public VarCode _varCode;
        protected LocalCode _localCode;
        protected GlobalCode _globalCode;
        public CommentCode _commentCode;

        /// <summary>
        /// Filled only by GenCodeLines; AddLine adds lines only while this is not null.
        /// </summary>
        private List<CodeLineChunk> _lineList;
        /// <summary>
        /// When set, AddLine inserts new lines after this line instead of appending them.
        /// </summary>
        private CodeLineChunk _afterLine;
        private CodeLineChunk _curLine;
        private CodeParamChunk _curParam;
        /// <summary>
        /// Where AppendText adds chunks: the current line, or the parameter being filled.
        /// </summary>
        private CodeChunk _curChunk;
        private int _curIndent;
        private System.Text.StringBuilder _string;
        /// <summary>
        /// Selects text output into _string (true) or chunk output (false); Init sets it.
        /// </summary>
        private bool _rawText;
        /// <summary>
        /// Controls whether empty nodes write a placeholder in text mode; Init resets it to true.
        /// </summary>
        private bool _outputEmptyTextParam;

        #endregion
        #region Construction
        /// <summary>
        /// Creates one instance of each statement item. Function calls are handled by a
        /// FunctionCode that uses the same store.
        /// </summary>
        public AseCodeGen(IAseFunctionInfoStore funcStore)
        {
            _funcStore = funcStore;
            _codeItems = new List<CodeGenItem>();
            _tabSize = 4;
            _functionCode = new FunctionCode(funcStore);
            _codeItems.Add(_forLoopCode = new ForLoopCode());
            _codeItems.Add(_whileLoopCode = new WhileLoopCode());
            _codeItems.Add(_ifCode = new IfCode());
            _codeItems.Add(_elseIfCode = new ElseIfCode());
            _codeItems.Add(_elseCode = new ElseCode());
            _codeItems.Add(_endCode = new EndCode());
            _codeItems.Add(_breakCode = new BreakCode());
            _codeItems.Add(_continueCode = new ContinueCode());
            _codeItems.Add(_returnCode = new ReturnCode());
            _codeItems.Add(_randomCode = new RandomCode());
            _codeItems.Add(_optionCode = new OptionCode());
            _codeItems.Add(_varCode = new VarCode());
            _codeItems.Add(_localCode = new LocalCode());
            _codeItems.Add(_globalCode = new GlobalCode());
            _codeItems.Add(_commentCode = new CommentCode());
        }
        #endregion

    }
}
