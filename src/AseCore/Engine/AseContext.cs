using System;
using System.Collections.Generic;
using System.Globalization;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Compiler;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// One running script, like a thread: the stack of scripts and macros it is in (each with its
	/// local variables and the line it has reached), the store it reads and writes shared
	/// variables in, and whether it is running, waiting (for a sound, a popup, ...) or asleep.
	/// Execute starts a script; Update then runs it a slice at a time from the application's idle
	/// loop, line by line, asking the debugger before each line. Evaluate runs a script or an
	/// expression to its end at once and gives its value.
	/// </summary>
	public class AseContext : IAstExecContext, IAseVariableStore
	{
		/// <summary>
		/// Longest time one Update runs lines before handing back, in milliseconds.
		/// </summary>
		public static int UpdateSliceMsec = 50;

		private class LoopState
		{
			public AstLoop Loop;
			public double Max;
			public double Step;
		}

		private class Frame
		{
			public AstNode Block;
			public AstNode Current;
			public Dictionary<string, AseVariable> Locals = new Dictionary<string, AseVariable>(StringComparer.OrdinalIgnoreCase);
			public List<LoopState> Loops = new List<LoopState>();
			public object ReturnValue;
		}

		protected AseEngine _engine;
		private IAseVariableStore _sharedStore;
		private AseContext _parent;
		private List<Frame> _frames = new List<Frame>();
		private AseContextState _state = AseContextState.Idle;
		private volatile int _waitCount;
		private int _sleepUntil;
		private bool _sleeping;
		private AseInterruptType _interruptType;
		private Stack<object> _params = new Stack<object>();
		private object _returnValue;
		private int _syncDepth;

		public AseContext(AseEngine engine)
		{
			_engine = engine;
		}

		/// <summary>
		/// A context for the same engine and variable store as another.
		/// </summary>
		public AseContext(AseContext other)
		{
			_engine = other._engine;
			_sharedStore = other._sharedStore;
			_parent = other._parent;
			_interruptType = other._interruptType;
		}

		#region Properties

		public AseEngine Engine { get { return _engine; } }

		/// <summary>
		/// Where variables that are not local live; the engine's own when none is set.
		/// </summary>
		public virtual IAseVariableStore SharedVariableStore
		{
			get { return SharedStore; }
			set { _sharedStore = value; }
		}

		private IAseVariableStore SharedStore { get { return _sharedStore ?? _engine; } }

		/// <summary>
		/// What the script is run for, shown by the debugger; null for a context it may pass over.
		/// </summary>
		public virtual string Description { get { return null; } }

		public AseContext ParentContext { get { return _parent; } }
		public AseContextState State { get { return _state; } }
		public bool IsRunning { get { return _state == AseContextState.Running; } }
		public AseInterruptType InterruptType { get { return _interruptType; } set { _interruptType = value; } }

		/// <summary>
		/// True while the script waits (StartWait without EndWait yet) or sleeps.
		/// </summary>
		public bool IsWaiting { get { return _waitCount > 0 || _sleeping; } }

		/// <summary>
		/// The line about to run; null when nothing runs.
		/// </summary>
		public AstNode CurrentNode
		{
			get { return _frames.Count == 0 ? null : _frames[_frames.Count - 1].Current; }
		}

		/// <summary>
		/// How many macro calls deep the script is: 0 in the script itself.
		/// </summary>
		public int CallDepth { get { return _frames.Count - 1; } }

		/// <summary>
		/// What the script gave with RETURN.
		/// </summary>
		public object ReturnValue { get { return _returnValue; } }

		public Random Random { get { return _engine != null ? _engine.Random : new Random(); } }

		#endregion

		#region Running

		/// <summary>
		/// Starts running a script (or a single statement) in this context, dropping whatever it
		/// ran before. The script runs on Update. Returns Continue, or Error when there is nothing
		/// to run.
		/// </summary>
		public AseUpdateResult Execute(AstNode node, AseInterruptType interruptType, AseContext parentContext)
		{
			if (node == null)
				return AseUpdateResult.Error;
			_interruptType = interruptType;
			if (parentContext != null)
				_parent = parentContext;
			_frames.Clear();
			_params.Clear();
			_waitCount = 0;
			_sleeping = false;
			_returnValue = null;
			PushFrame(node);
			_state = AseContextState.Running;
			return AseUpdateResult.Continue;
		}

		/// <summary>
		/// Runs the script a slice further. Returns Done when it has finished, Continue when it
		/// has more to run at once, Updated when it waits, sleeps or is held by the debugger, and
		/// NoUpdate when nothing runs.
		/// </summary>
		public AseUpdateResult Update()
		{
			if (_state != AseContextState.Running)
				return AseUpdateResult.NoUpdate;
			return DoUpdate();
		}

		protected virtual AseUpdateResult DoUpdate()
		{
			if (_state != AseContextState.Running)
				return AseUpdateResult.Done;
			if (_waitCount > 0)
				return AseUpdateResult.Updated;
			if (_sleeping)
			{
				if (Environment.TickCount - _sleepUntil < 0)
					return AseUpdateResult.Updated;
				_sleeping = false;
			}
			int start = Environment.TickCount;
			while (true)
			{
				if (!RunLine(true))
					return AseUpdateResult.Updated;
				if (_frames.Count == 0)
				{
					Finish();
					return AseUpdateResult.Done;
				}
				if (IsWaiting)
					return AseUpdateResult.Updated;
				if (Environment.TickCount - start >= UpdateSliceMsec)
					return AseUpdateResult.Continue;
			}
		}

		/// <summary>
		/// Stops the script where it is.
		/// </summary>
		public void Stop()
		{
			if (_state != AseContextState.Running)
				return;
			_frames.Clear();
			Finish();
		}

		private void Finish()
		{
			_state = AseContextState.Finished;
			_waitCount = 0;
			_sleeping = false;
			NotifyParentContext();
		}

		/// <summary>
		/// Tells the context that started this one, and waits for it, that this one has finished.
		/// </summary>
		public virtual void NotifyParentContext()
		{
			if (_parent != null)
				_parent.EndWait();
		}

		/// <summary>
		/// Runs a script (or works out an expression) to its end at once and gives its value: what
		/// RETURN gave, or the expression's value. While it runs, the context stands in list (when
		/// given) so the debugger lists it. An error is printed to the debugger and gives null.
		/// </summary>
		public object Evaluate(AseContextList list, AstNode node)
		{
			if (node == null)
				return null;
			bool added = list != null && !list.Contains(this);
			if (added)
				list.Add(this);
			try
			{
				if (node.Type != AstType.ScriptBlock && node.Type != AstType.Block)
					return node.Evaluate(this);
				return RunSync(node, null);
			}
			catch (Exception e)
			{
				ReportError(e);
				return null;
			}
			finally
			{
				if (added)
					list.Remove(this);
			}
		}

		/// <summary>
		/// Runs the macro of that name taking that many values, to its end, and gives its value.
		/// </summary>
		public object CallMacro(string name, object[] args)
		{
			AstNode macroNode;
			AseParamInfo[] macroParams;
			if (!FindMacro(name, args.Length, out macroNode, out macroParams))
				throw new AseScriptException(string.Format("There is no macro {0} that takes {1} values", name, args.Length), CurrentNode);
			return RunSync(macroNode, BindParams(macroParams, args));
		}

		/// <summary>
		/// The script waits until as many EndWait calls have come: the script is left alone until
		/// then.
		/// </summary>
		public void StartWait()
		{
			_waitCount++;
		}

		/// <summary>
		/// Ends one StartWait; may be called from another thread, as when a sound ends.
		/// </summary>
		public void EndWait()
		{
			if (_waitCount > 0)
				_waitCount--;
		}

		/// <summary>
		/// The script pauses for msec milliseconds before its next line. A script run to its end
		/// at once (Evaluate) does not pause.
		/// </summary>
		public void Sleep(int msec)
		{
			if (_syncDepth > 0 || msec <= 0)
				return;
			_sleepUntil = Environment.TickCount + msec;
			_sleeping = true;
		}

		#endregion

		#region Screen

		/// <summary>
		/// Stops the screen from redrawing while a script changes it.
		/// </summary>
		public virtual void SuspendScreen()
		{
		}

		public virtual void ResumeScreen()
		{
		}

		/// <summary>
		/// Shows the changes made so far while the screen is held back.
		/// </summary>
		public virtual void UpdateScreen()
		{
		}

		#endregion

		#region Type conversion

		/// <summary>
		/// Whether a script value can be handed to a parameter of destType; srcIsThis is set for
		/// the object an action works on.
		/// </summary>
		public virtual bool CanConvertType(object srcObj, Type srcType, bool srcIsThis, Type destType)
		{
			if (destType == null)
				return false;
			if (srcObj == null)
				return !destType.IsValueType || Nullable.GetUnderlyingType(destType) != null;
			if (destType.IsInstanceOfType(srcObj))
				return true;
			IAseType aseType = srcObj as IAseType;
			if (aseType != null && aseType.CanConvertToType(destType))
				return true;
			AseSingleVar single = srcObj as AseSingleVar;
			if (single != null)
				return CanConvertType(single.Value, single.Value == null ? null : single.Value.GetType(), srcIsThis, destType);
			if (destType == typeof(string))
				return !(srcObj is AseVariable);
			if (destType == typeof(bool))
				return srcObj is string || AstOperator.ToNumber(srcObj) != null;
			if (destType.IsEnum)
				return ConvertToEnum(srcObj, destType) != null;
			if (IsNumberType(destType))
				return AstOperator.ToNumber(srcObj) != null;
			return false;
		}

		/// <summary>
		/// The script value as destType; throws AseScriptException when it cannot be.
		/// </summary>
		public virtual object ConvertType(object srcObj, Type srcType, bool srcIsThis, Type destType)
		{
			if (srcObj == null || destType.IsInstanceOfType(srcObj))
				return srcObj;
			IAseType aseType = srcObj as IAseType;
			if (aseType != null && aseType.CanConvertToType(destType))
				return aseType.ConvertToType(destType);
			AseSingleVar single = srcObj as AseSingleVar;
			if (single != null)
				return ConvertType(single.Value, single.Value == null ? null : single.Value.GetType(), srcIsThis, destType);
			if (destType == typeof(string) && !(srcObj is AseVariable))
				return AstOperator.ToText(srcObj);
			if (destType == typeof(bool) && (srcObj is string || AstOperator.ToNumber(srcObj) != null))
				return AstOperator.IsTrue(srcObj);
			if (destType.IsEnum)
			{
				object value = ConvertToEnum(srcObj, destType);
				if (value != null)
					return value;
			}
			if (IsNumberType(destType))
			{
				double? d = AstOperator.ToNumber(srcObj);
				if (d != null)
				{
					Type numberType = Nullable.GetUnderlyingType(destType) ?? destType;
					if (numberType == typeof(double) || numberType == typeof(float) || numberType == typeof(decimal))
						return System.Convert.ChangeType(d.Value, numberType, CultureInfo.InvariantCulture);
					return System.Convert.ChangeType(Math.Round(d.Value), numberType, CultureInfo.InvariantCulture);
				}
			}
			throw new AseScriptException(string.Format("{0} cannot be used as {1}", AstOperator.ToText(srcObj), _engine == null ? destType.Name : _engine.FunctionTable.GetTypeName(destType)), CurrentNode);
		}

		private static bool IsNumberType(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type == typeof(double) || type == typeof(float) || type == typeof(decimal) || type == typeof(int) ||
				type == typeof(long) || type == typeof(short) || type == typeof(byte) || type == typeof(uint) || type == typeof(ushort);
		}

		private static object ConvertToEnum(object value, Type enumType)
		{
			string text = value as string;
			if (text != null)
			{
				try { return Enum.Parse(enumType, text.Trim(), true); }
				catch (ArgumentException) { return null; }
			}
			double? d = AstOperator.ToNumber(value);
			return d == null ? null : Enum.ToObject(enumType, (long)d.Value);
		}

		#endregion

		#region Variables

		public AseVarRef GetVariable(string varName)
		{
			AseVarRef local = GetLocal(varName);
			return local ?? GetGlobal(varName);
		}

		public AseVarRef GetLocal(string varName)
		{
			if (_frames.Count == 0 || varName == null)
				return null;
			AseVariable var;
			if (!_frames[_frames.Count - 1].Locals.TryGetValue(varName, out var))
				return null;
			return new AseVarRef(this, varName, var);
		}

		public AseVarRef GetGlobal(string varName)
		{
			IAseVariableStore store = SharedStore;
			return store == null ? null : store.GetVariable(varName);
		}

		/// <summary>
		/// Sets a local variable when the script has one of that name, else a shared one.
		/// </summary>
		public IAseVariableStore SetVariable(string varName, AseVariable var)
		{
			if (GetLocal(varName) != null)
				return SetLocal(varName, var);
			return SetGlobal(varName, var);
		}

		public IAseVariableStore SetLocal(string varName, AseVariable var)
		{
			if (_frames.Count == 0)
				return SetGlobal(varName, var);
			_frames[_frames.Count - 1].Locals[varName] = var;
			return this;
		}

		public IAseVariableStore SetGlobal(string varName, AseVariable var)
		{
			IAseVariableStore store = SharedStore;
			return store == null ? null : store.SetVariable(varName, var);
		}

		/// <summary>
		/// The variables the running line sees: its locals, then the shared ones they hide.
		/// </summary>
		public IEnumerable<AseVarRef> GetVariablesEnumerator()
		{
			HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			if (_frames.Count > 0)
			{
				foreach (KeyValuePair<string, AseVariable> local in _frames[_frames.Count - 1].Locals)
				{
					seen.Add(local.Key);
					yield return new AseVarRef(this, local.Key, local.Value);
				}
			}
			IAseVariableStore store = SharedStore;
			if (store != null)
				foreach (AseVarRef var in store.GetVariablesEnumerator())
					if (seen.Add(var.Name))
						yield return var;
		}

		#endregion

		#region IAstExecContext

		public bool PushParam(AstNode execNode, AstNode valueNode)
		{
			_params.Push(valueNode == null ? null : valueNode.Evaluate(this));
			return true;
		}

		public object PopParam(AstNode execNode)
		{
			return _params.Pop();
		}

		/// <summary>
		/// Runs a call whose arguments were pushed: a macro of that name and argument count when
		/// there is one, else the function the values fit best.
		/// </summary>
		public AstExecResult ExecuteFunction(AstFunction funcNode, out object rtrnValue)
		{
			object[] args = PopArgs(funcNode);
			AstNode macroNode;
			AseParamInfo[] macroParams;
			if (FindMacro(funcNode.NodeString, args.Length, out macroNode, out macroParams))
			{
				rtrnValue = RunSync(macroNode, BindParams(macroParams, args));
				return AstExecResult.Ok;
			}
			rtrnValue = CallFunction(funcNode, args);
			return AstExecResult.Ok;
		}

		/// <summary>
		/// Orders two values: numbers by value, booleans as truth, anything else as text without
		/// regard to case; null comes first.
		/// </summary>
		public int Compare(object a, object b)
		{
			if (a is AseSingleVar) a = ((AseSingleVar)a).Value;
			if (b is AseSingleVar) b = ((AseSingleVar)b).Value;
			if (a == null || b == null)
				return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			if (a is bool || b is bool)
				return AstOperator.IsTrue(a).CompareTo(AstOperator.IsTrue(b));
			double? x = AstOperator.ToNumber(a), y = AstOperator.ToNumber(b);
			if (x != null && y != null)
				return x.Value.CompareTo(y.Value);
			if (a.Equals(b))
				return 0;
			return string.Compare(AstOperator.ToText(a), AstOperator.ToText(b), StringComparison.CurrentCultureIgnoreCase);
		}

		#endregion

		#region Line by line

		private void PushFrame(AstNode block)
		{
			if (_frames.Count > 200)
				throw new AseScriptException("Macros call each other too deeply", block);
			if (block.Type == AstType.ScriptBlock || block.Type == AstType.Block)
			{
				if (block.LinkEnd != block)
					BlockLinker.Link(block, false);
				_frames.Add(new Frame { Block = block, Current = block.Children.First });
			}
			else
				_frames.Add(new Frame { Block = block, Current = block });
		}

		/// <summary>
		/// The script leaves its innermost script or macro, handing value to the caller.
		/// </summary>
		private void PopFrame(object value)
		{
			_frames.RemoveAt(_frames.Count - 1);
			if (_frames.Count == 0)
				_returnValue = value;
			else
				_frames[_frames.Count - 1].ReturnValue = value;
		}

		/// <summary>
		/// Runs a script or macro body to its end within the running line and gives its RETURN
		/// value.
		/// </summary>
		private object RunSync(AstNode block, Dictionary<string, AseVariable> locals)
		{
			int depth = _frames.Count;
			PushFrame(block);
			if (locals != null)
				_frames[depth].Locals = locals;
			_syncDepth++;
			try
			{
				while (_frames.Count > depth)
					RunLine(false);
			}
			catch
			{
				while (_frames.Count > depth)
					_frames.RemoveAt(_frames.Count - 1);
				throw;
			}
			finally
			{
				_syncDepth--;
			}
			if (depth == 0)
				return _returnValue;
			object value = _frames[depth - 1].ReturnValue;
			_frames[depth - 1].ReturnValue = null;
			return value;
		}

		/// <summary>
		/// Runs the next line. Returns false when the debugger holds it back. An error is printed
		/// to the debugger and ends the script (or, run at once, comes out as an exception).
		/// </summary>
		private bool RunLine(bool askDebugger)
		{
			Frame frame = _frames[_frames.Count - 1];
			AstNode node = frame.Current;
			if (node == null)
			{
				PopFrame(null);
				return true;
			}
			if (askDebugger && _engine != null && _engine.Debugger != null && !_engine.Debugger.ShouldExecute(this, node))
				return false;
			try
			{
				frame.Current = node.Next;
				RunStatement(frame, node);
			}
			catch (Exception e)
			{
				if (!askDebugger)
					throw;
				ReportError(e);
				_frames.Clear();
			}
			return true;
		}

		private void RunStatement(Frame frame, AstNode node)
		{
			switch (node.Type)
			{
				case AstType.Comment:
					break;
				case AstType.If:
					frame.Current = ChooseBranch(node);
					break;
				case AstType.ElseIf:
				case AstType.Else:
				case AstType.Option:
					frame.Current = After(node.LinkEnd, node);
					break;
				case AstType.Loop:
					StartLoop(frame, (AstLoop)node);
					break;
				case AstType.End:
					AstLoop loop = node.LinkStart as AstLoop;
					if (loop != null)
						NextLoop(frame, loop, node);
					break;
				case AstType.Random:
					frame.Current = ChooseOption(node);
					break;
				case AstType.FlowControl:
					RunFlowControl(frame, (AstFlowControl)node);
					break;
				case AstType.Assignment:
					AstAssignment assignment = (AstAssignment)node;
					Assign(assignment.TargetNode, assignment.ExpressionNode == null ? null : assignment.ExpressionNode.Evaluate(this));
					break;
				case AstType.Function:
					RunCall((AstFunction)node);
					break;
				case AstType.None:
					throw new AseScriptException("This line has not been filled in", node);
				default:
					throw new AseScriptException("This line does nothing", node);
			}
		}

		private AstNode After(AstNode end, AstNode node)
		{
			if (end == null)
				throw new AseScriptException("The block has no END", node);
			return end.Next;
		}

		private bool Condition(AstNode node)
		{
			AstNode expression = node.Children.First;
			if (expression == null)
				throw new AseScriptException("The condition is missing", node);
			return AstOperator.IsTrue(expression.Evaluate(this));
		}

		/// <summary>
		/// The first line of the branch of an IF whose condition holds, or the line after END.
		/// </summary>
		private AstNode ChooseBranch(AstNode ifNode)
		{
			AstNode branch = ifNode;
			while (true)
			{
				if (branch == null)
					throw new AseScriptException("The IF has no END", ifNode);
				if (branch.Type == AstType.End || branch.Type == AstType.Else || Condition(branch))
					return branch.Next;
				branch = branch.LinkNext;
			}
		}

		private AstNode ChooseOption(AstNode randomNode)
		{
			List<AstNode> options = new List<AstNode>();
			for (AstNode option = randomNode.LinkNext; option != null && option.Type == AstType.Option; option = option.LinkNext)
				options.Add(option);
			if (options.Count == 0)
				return After(randomNode.LinkEnd, randomNode);
			return options[Random.Next(options.Count)].Next;
		}

		private void StartLoop(Frame frame, AstLoop loop)
		{
			if (loop.LinkEnd == null)
				throw new AseScriptException("The LOOP has no END", loop);
			LoopState state = new LoopState { Loop = loop };
			AstSimpleForLoop forLoop = loop as AstSimpleForLoop;
			bool go;
			if (forLoop != null)
			{
				if (forLoop.MaxNode == null)
					throw new AseScriptException("The LOOP is not complete", loop);
				double min = Number(forLoop.MinNode.Evaluate(this), forLoop.MinNode);
				state.Max = Number(forLoop.MaxNode.Evaluate(this), forLoop.MaxNode);
				state.Step = forLoop.StepNode == null ? 1 : Number(forLoop.StepNode.Evaluate(this), forLoop.StepNode);
				if (state.Step == 0)
					throw new AseScriptException("A LOOP cannot STEP by 0", loop);
				Assign(forLoop.VarNode, min);
				go = InRange(min, state);
			}
			else
				go = Condition(loop);
			if (go)
				frame.Loops.Add(state);
			else
				frame.Current = loop.LinkEnd.Next;
		}

		private void NextLoop(Frame frame, AstLoop loop, AstNode end)
		{
			LoopState state = frame.Loops.Count > 0 ? frame.Loops[frame.Loops.Count - 1] : null;
			if (state == null || state.Loop != loop)
				return;
			AstSimpleForLoop forLoop = loop as AstSimpleForLoop;
			bool go;
			if (forLoop != null)
			{
				double value = Number(forLoop.VarNode.Evaluate(this), forLoop.VarNode) + state.Step;
				Assign(forLoop.VarNode, value);
				go = InRange(value, state);
			}
			else
				go = Condition(loop);
			if (go)
				frame.Current = loop.Next;
			else
				frame.Loops.RemoveAt(frame.Loops.Count - 1);
		}

		private static bool InRange(double value, LoopState state)
		{
			return state.Step > 0 ? value <= state.Max : value >= state.Max;
		}

		private void RunFlowControl(Frame frame, AstFlowControl node)
		{
			if (node.FlowControlType == AstFlowControlType.Return)
			{
				AstNode valueNode = ((AstReturn)node).ValueNode;
				PopFrame(valueNode == null ? null : valueNode.Evaluate(this));
				return;
			}
			if (frame.Loops.Count == 0)
				throw new AseScriptException(node.FlowControlType == AstFlowControlType.Break ? "BREAK is not in a LOOP" : "CONTINUE is not in a LOOP", node);
			LoopState state = frame.Loops[frame.Loops.Count - 1];
			if (node.FlowControlType == AstFlowControlType.Break)
			{
				frame.Loops.RemoveAt(frame.Loops.Count - 1);
				frame.Current = state.Loop.LinkEnd.Next;
			}
			else
				frame.Current = state.Loop.LinkEnd;
		}

		private double Number(object value, AstNode node)
		{
			double? d = AstOperator.ToNumber(value);
			if (d == null)
				throw new AseScriptException("A number is needed here", node);
			return d.Value;
		}

		/// <summary>
		/// Stores a value in a variable, or in an element of a list or table variable; a list
		/// variable that does not exist yet is made.
		/// </summary>
		private void Assign(AstNode target, object value)
		{
			AstVariable variable = target as AstVariable;
			if (variable == null)
				throw new AseScriptException("A variable is needed to assign to", target);
			string name = variable.GetName(this);
			if (variable.FirstIndexNode == null)
			{
				AseVariable var = AseVariable.FromValue(value);
				switch (variable.ExplicitScope)
				{
					case AstVariableScope.Local: SetLocal(name, var); break;
					case AstVariableScope.Global: SetGlobal(name, var); break;
					default: SetVariable(name, var); break;
				}
				return;
			}
			AseVarRef varRef = variable.Resolve(this);
			AseVariable container = varRef == null ? null : varRef.Var;
			object first = variable.FirstIndexNode.Evaluate(this);
			AseTableVar table = container as AseTableVar;
			if (table != null)
			{
				if (variable.SecondIndexNode == null)
					throw new AseScriptException("A table element needs a row and a column", variable);
				object col = variable.SecondIndexNode.Evaluate(this);
				if (col is string && AstOperator.ToNumber(col) == null)
					table.SetElement(variable.ToIndex(first), (string)col, value);
				else
					table.SetElement(variable.ToIndex(first), variable.ToIndex(col), value);
				return;
			}
			if (variable.SecondIndexNode != null)
				throw new AseScriptException(string.Format("{0} is not a table", name), variable);
			AseListVar list = container as AseListVar;
			if (list == null)
			{
				if (container != null && container.Value != null)
					throw new AseScriptException(string.Format("{0} is not a list", name), variable);
				list = new AseListVar();
				Assign(new AstVariable(name) { ExplicitScope = variable.ExplicitScope }, list);
			}
			list.SetElement(variable.ToIndex(first), value);
		}

		/// <summary>
		/// A call standing as a line: a macro is entered (so the debugger can step into it and it
		/// can wait), anything else is called at once.
		/// </summary>
		private void RunCall(AstFunction call)
		{
			AstNode macroNode;
			AseParamInfo[] macroParams;
			if (_syncDepth == 0 && FindMacro(call.NodeString, call.NumChildren, out macroNode, out macroParams))
			{
				List<object> args = new List<object>();
				for (AstNode arg = call.Children.First; arg != null; arg = arg.Next)
					args.Add(arg.Evaluate(this));
				PushFrame(macroNode);
				_frames[_frames.Count - 1].Locals = BindParams(macroParams, args.ToArray());
				return;
			}
			call.Evaluate(this);
		}

		private object[] PopArgs(AstFunction funcNode)
		{
			object[] args = new object[funcNode.NumChildren];
			for (int i = args.Length - 1; i >= 0; i--)
				args[i] = PopParam(funcNode);
			return args;
		}

		private bool FindMacro(string name, int numArgs, out AstNode execNode, out AseParamInfo[] paramArray)
		{
			execNode = null;
			paramArray = null;
			foreach (IAseMacroStore store in new IAseMacroStore[] { SharedStore as IAseMacroStore, _engine == null ? null : _engine.MacroStore })
			{
				if (store != null && store.GetMacro(name, out execNode, out paramArray) && execNode != null &&
					(paramArray == null ? 0 : paramArray.Length) == numArgs)
					return true;
			}
			return false;
		}

		private static Dictionary<string, AseVariable> BindParams(AseParamInfo[] paramArray, object[] args)
		{
			Dictionary<string, AseVariable> locals = new Dictionary<string, AseVariable>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; paramArray != null && i < paramArray.Length && i < args.Length; i++)
				locals[paramArray[i].Name] = AseVariable.FromValue(args[i]);
			return locals;
		}

		/// <summary>
		/// Calls the function of that name the values fit best; whole numbers it gives come back
		/// as doubles.
		/// </summary>
		private object CallFunction(AstFunction funcNode, object[] args)
		{
			if (_engine == null)
				throw new AseScriptException("There are no functions to call", funcNode);
			List<AseReflectedFunction> candidates = _engine.FunctionTable.FindFunctions(funcNode.NodeString, args.Length);
			if (candidates.Count == 0)
				throw new AseScriptException(string.Format("There is no action {0} that takes {1} values", funcNode.NodeString, args.Length), funcNode);
			AseReflectedFunction best = null;
			int bestScore = -1;
			foreach (AseReflectedFunction candidate in candidates)
			{
				int score = candidate.Fit(this, args);
				if (score > bestScore)
				{
					best = candidate;
					bestScore = score;
				}
			}
			if (best == null)
				throw new AseScriptException(string.Format("The values given do not suit {0}", funcNode.NodeString), funcNode);
			object result = best.Invoke(this, args);
			if (result is int || result is long || result is float || result is short || result is decimal || result is byte || result is uint)
				result = System.Convert.ToDouble(result, CultureInfo.InvariantCulture);
			return result;
		}

		private void ReportError(Exception e)
		{
			AseScriptException scriptError = e as AseScriptException;
			AstNode node = scriptError != null && scriptError.Node != null ? scriptError.Node : CurrentNode;
			AstScriptBlock script = node == null ? null : node.ScriptNode;
			string where = node == null ? "" : string.Format(" ({0}line {1})", script != null && script.ScriptName != null ? script.ScriptName + ", " : "", node.LineNumber + 1);
			EngineFuncs.DbPrint(this, "Script error" + where + ": " + e.Message);
		}

		#endregion
	}
}
