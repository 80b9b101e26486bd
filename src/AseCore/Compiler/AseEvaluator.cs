/*
 * Parses script text into an AstScriptBlock by recursive descent over the tokenizer's output.
 * EvaluateScript tokenizes and parses each line on its own, adds the line's statements to one
 * block, and then lets BlockLinker pair the block statements, strictly unless SingleLineMode is
 * on. Expressions go from ParseExpression (OR) down through AND, NOT, comparison, + -, * / %,
 * unary and ^ to ParsePrimary. All parse methods share _tokens and _pos, so one instance must not
 * parse two texts at the same time. Errors are AseScriptExceptions; the public methods catch them,
 * set LastError and LastErrorLine, and return null.
 */
using System;
using System.Collections.Generic;
using PelteMex.AseCore.Ast;

namespace PelteMex.AseCore.Compiler
{
	/// <summary>
	/// Turns script text into a tree. A script has one statement a line:
	///   ' comment
	///   IF condition / ELSEIF condition / ELSE / END
	///   LOOP variable FROM minimum TO maximum [STEP step] / LOOP WHILE condition ... END
	///   RANDOM / OPTION ... END
	///   BREAK, CONTINUE, RETURN [value]
	///   [LOCAL | GLOBAL] variable = value
	///   Function(arguments)
	/// Keywords are read without regard to case. Expressions take numbers, "text", TRUE/YES,
	/// FALSE/NO, NULL, variables (name, {name expression}, with [index] or [row][column]), calls,
	/// ( ), the operators ^, * / %, + -, = == &lt;&gt; != &lt; &gt; &lt;= &gt;=, NOT !, AND, OR (from
	/// the tightest), and þ for a parameter not filled in yet.
	/// In SingleLineMode (the editors) each line stands alone: blocks need not be closed, and a
	/// line that does not parse is kept as a comment holding its text; otherwise such a line, or a
	/// block left open or closed twice, makes the whole script fail (null, with LastError set).
	/// </summary>
	public class AseEvaluator
	{
		/// <summary>
		/// Tokens of the text now being parsed and the index of the next one; each line or
		/// expression replaces both.
		/// </summary>
		private List<AseTokenizer.Token> _tokens;
		private int _pos;

		public bool SingleLineMode { get; set; }

		/// <summary>
		/// The error of the last call that failed, with its zero-based line; null after a success.
		/// </summary>
		public string LastError { get; private set; }
		public int LastErrorLine { get; private set; }

		public AstScriptBlock EvaluateScript(string[] lines)
		{
			return lines == null ? null : EvaluateScript(string.Join("\r\n", lines));
		}

		public AstScriptBlock EvaluateScript(string script)
		{
			LastError = null;
			if (script == null)
				return null;
			AstScriptBlock block = new AstScriptBlock(script);
			// Line endings are made uniform first, so "\r\n", "\r" and "\n" all give the same line
			// numbers.
			string[] lines = script.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			try
			{
				for (int i = 0; i < lines.Length; i++)
					ParseLine(block, lines[i], i);
				// Block pairing is checked strictly only outside SingleLineMode.
				BlockLinker.Link(block, !SingleLineMode);
			}
			catch (AseScriptException e)
			{
				return Fail(e);
			}
			return block;
		}

		/// <summary>
		/// Reads one expression; null when the text is not one.
		/// </summary>
		public AstNode EvaluateExpression(string text)
		{
			LastError = null;
			try
			{
				_tokens = AseTokenizer.Tokenize(text);
				_pos = 0;
				// Expression text may begin or end with line breaks; these are skipped so that
				// only a single expression is accepted.
				SkipEols();
				AstNode node = ParseExpression();
				SkipEols();
				Expect(AseTokenType.EOP, "the end of the expression");
				return node;
			}
			catch (AseScriptException e)
			{
				return Fail(e);
			}
		}

		/// <summary>
		/// The return type fits both callers, which only use the null.
		/// </summary>
		private AstScriptBlock Fail(AseScriptException e)
		{
			LastError = e.Message;
			LastErrorLine = e.LineNumber;
			return null;
		}

		#region Statements

		private void ParseLine(AstScriptBlock block, string line, int lineNumber)
		{
			List<AstNode> statements = new List<AstNode>();
			try
			{
				_tokens = AseTokenizer.Tokenize(line);
				_pos = 0;
				// A line may hold several statements in a row; all of them go into the block.
				while (Peek.Type != AseTokenType.EOL && Peek.Type != AseTokenType.EOP)
					statements.Add(ParseStatement());
			}
			catch (AseScriptException e)
			{
				if (!SingleLineMode)
					throw new AseScriptException(e.Message, lineNumber);
				// Statements already parsed from a bad line are dropped, and the whole line is
				// kept as one comment.
				statements.Clear();
				statements.Add(new AstComment(line.Trim(), AstFlag.NewLine));
			}
			foreach (AstNode statement in statements)
			{
				statement.SetLineNumber(lineNumber);
				block.Children.Add(statement);
			}
		}

		private AstNode ParseStatement()
		{
			AseTokenizer.Token token = Peek;
			if (token.Type == AseTokenType.Comment)
			{
				_pos++;
				return new AstComment(token.Text, AstFlag.NewLine);
			}
			if (token.Type == AseTokenType.Word)
			{
				switch (token.Text.ToUpperInvariant())
				{
					case "IF":
						_pos++;
						return WithChild(new AstIf(AstFlag.NewLine | AstFlag.IndentNext), ParseExpression());
					case "ELSEIF":
						_pos++;
						return WithChild(new AstElseIf(AstFlag.NewLine | AstFlag.Outdent | AstFlag.IndentNext), ParseExpression());
					case "ELSE":
						_pos++;
						// "ELSE IF" parses exactly like ELSEIF.
						if (IsWord(Peek, "IF"))
						{
							_pos++;
							return WithChild(new AstElseIf(AstFlag.NewLine | AstFlag.Outdent | AstFlag.IndentNext), ParseExpression());
						}
						return new AstElse(AstFlag.NewLine | AstFlag.Outdent | AstFlag.IndentNext);
					case "END":
						_pos++;
						return new AstEnd(AstFlag.NewLine | AstFlag.Outdent);
					case "RANDOM":
						_pos++;
						return new AstRandom(AstFlag.NewLine | AstFlag.IndentNext);
					case "OPTION":
						_pos++;
						return new AstOption(AstFlag.NewLine | AstFlag.IndentNext);
					case "BREAK":
						_pos++;
						return new AstBreak(AstFlag.NewLine);
					case "CONTINUE":
						_pos++;
						return new AstContinue(AstFlag.NewLine);
					case "RETURN":
						_pos++;
						AstReturn ret = new AstReturn(AstFlag.NewLine);
						// The value is optional: RETURN followed by a comment or the line end has
						// no child.
						if (!AtLineEnd)
							ret.Children.Add(ParseExpression());
						return ret;
					case "LOOP":
						_pos++;
						return ParseLoop();
					case "LOCAL":
					case "GLOBAL":
						// When = comes straight after LOCAL or GLOBAL, the word is not taken as a
						// scope, and parsing carries on below.
						if (Next.Type == AseTokenType.Equal)
							break;
						_pos++;
						return ParseAssignment(token.Text.ToUpperInvariant() == "LOCAL" ? AstVariableScope.Local : AstVariableScope.Global);
				}
			}
			// A word followed by ( is a call statement; anything else is taken as an assignment.
			if (token.Type == AseTokenType.Word && Next.Type == AseTokenType.LeftParen)
			{
				AstNode call = ParseCall();
				call.Flags |= AstFlag.NewLine;
				return call;
			}
			return ParseAssignment(AstVariableScope.Default);
		}

		private AstNode ParseLoop()
		{
			if (IsWord(Peek, "WHILE"))
			{
				_pos++;
				return WithChild(new AstWhileLoop(AstFlag.NewLine | AstFlag.IndentNext), ParseExpression());
			}
			// The children are, in order: variable, FROM value, TO value and, when given, STEP
			// value, so a loop has three or four children.
			AstSimpleForLoop loop = new AstSimpleForLoop(AstFlag.NewLine | AstFlag.IndentNext);
			loop.Children.Add(ParseTarget());
			ExpectWord("FROM");
			loop.Children.Add(ParseExpression());
			ExpectWord("TO");
			loop.Children.Add(ParseExpression());
			if (IsWord(Peek, "STEP"))
			{
				_pos++;
				loop.Children.Add(ParseExpression());
			}
			return loop;
		}

		private AstNode ParseAssignment(AstVariableScope scope)
		{
			AstNode target = ParseTarget();
			AstVariable variable = target as AstVariable;
			if (variable != null)
				variable.ExplicitScope = scope;
			Expect(AseTokenType.Equal, "=");
			AstAssignment assignment = new AstAssignment(AstFlag.NewLine);
			assignment.Children.Add(target);
			assignment.Children.Add(ParseExpression());
			return assignment;
		}

		/// <summary>
		/// A variable to assign to, or þ.
		/// </summary>
		private AstNode ParseTarget()
		{
			if (Peek.Type == AseTokenType.EmptyParam)
			{
				_pos++;
				// A bare AstNode stands for the þ placeholder.
				return new AstNode();
			}
			if (Peek.Type == AseTokenType.LeftBrace || (Peek.Type == AseTokenType.Word && !IsKeyword(Peek.Text)))
				return ParseVariable();
			throw Error("A variable name was expected");
		}

		#endregion

		#region Expressions

		/// <summary>
		/// OR binds loosest, and chains group from the left: a OR b OR c is (a OR b) OR c.
		/// </summary>
		private AstNode ParseExpression()
		{
			AstNode lh = ParseAnd();
			while (IsWord(Peek, "OR"))
				lh = Binary(Take().Text, lh, ParseAnd());
			return lh;
		}

		private AstNode ParseAnd()
		{
			AstNode lh = ParseNot();
			while (IsWord(Peek, "AND"))
				lh = Binary(Take().Text, lh, ParseNot());
			return lh;
		}

		private AstNode ParseNot()
		{
			if (IsWord(Peek, "NOT"))
			{
				string op = Take().Text;
				// NOT binds looser than comparisons, so NOT a = b is NOT (a = b). The operator
				// text gets a trailing space.
				return WithChild(new AstPrefixOperator(op + " "), ParseNot());
			}
			return ParseComparison();
		}

		private AstNode ParseComparison()
		{
			AstNode lh = ParseAdditive();
			while (true)
			{
				string op = ComparisonOperator();
				if (op == null)
					return lh;
				// Comparisons chain from the left: a < b < c compares the result of a < b with c.
				lh = Binary(op, lh, ParseAdditive());
			}
		}

		/// <summary>
		/// Takes a comparison operator of one or two characters; null when none comes next.
		/// </summary>
		private string ComparisonOperator()
		{
			AseTokenType t = Peek.Type;
			AseTokenType n = Next.Type;
			// The two-character forms ==, !=, <=, >= and <> count only when their second character
			// has no space before it.
			bool joined = !Next.SpaceBefore;
			if (t == AseTokenType.Equal)
			{
				// With a space, "= =" takes only the first "="; the second then fails in
				// ParsePrimary.
				_pos += (n == AseTokenType.Equal && joined) ? 2 : 1;
				return (n == AseTokenType.Equal && joined) ? "==" : "=";
			}
			// "! =" with a space is no operator here, so the comparison ends before it.
			if (t == AseTokenType.Not && n == AseTokenType.Equal && joined)
			{
				_pos += 2;
				return "!=";
			}
			if (t == AseTokenType.LessThan || t == AseTokenType.GreaterThan)
			{
				// Take moves past the first character; n was read earlier and still refers to the
				// token after it.
				string op = Take().Text;
				if (joined && (n == AseTokenType.Equal || (t == AseTokenType.LessThan && n == AseTokenType.GreaterThan)))
					op += Take().Text;
				return op;
			}
			return null;
		}

		private AstNode ParseAdditive()
		{
			AstNode lh = ParseMultiplicative();
			while (Peek.Type == AseTokenType.Add || Peek.Type == AseTokenType.Subtract)
				lh = Binary(Take().Text, lh, ParseMultiplicative());
			return lh;
		}

		private AstNode ParseMultiplicative()
		{
			AstNode lh = ParseUnary();
			while (Peek.Type == AseTokenType.Multiply || Peek.Type == AseTokenType.Divide || Peek.Type == AseTokenType.Modulus)
				lh = Binary(Take().Text, lh, ParseUnary());
			return lh;
		}

		private AstNode ParseUnary()
		{
			// "!" binds tighter than comparison, unlike NOT: !a = b is (!a) = b. A "!" followed by
			// "=" is left for ComparisonOperator.
			if (Peek.Type == AseTokenType.Subtract || (Peek.Type == AseTokenType.Not && Next.Type != AseTokenType.Equal))
				return WithChild(new AstPrefixOperator(Take().Text), ParseUnary());
			return ParseExponent();
		}

		private AstNode ParseExponent()
		{
			AstNode lh = ParsePrimary();
			if (Peek.Type == AseTokenType.Exponent)
				return Binary(Take().Text, lh, ParseUnary());
			return lh;
		}

		private AstNode ParsePrimary()
		{
			AseTokenizer.Token token = Peek;
			switch (token.Type)
			{
				case AseTokenType.Numeric:
					_pos++;
					return new AstLiteral(AstLiteralType.Number, token.Text);
				case AseTokenType.String:
					_pos++;
					return new AstLiteral(AstLiteralType.String, token.Text);
				case AseTokenType.EmptyParam:
					_pos++;
					return new AstNode();
				case AseTokenType.LeftParen:
					{
						_pos++;
						AstNode inner = ParseExpression();
						Expect(AseTokenType.RightParen, ")");
						// IsGroup marks the node as having been in parentheses; no node is added
						// for them.
						inner.Flags |= AstFlag.IsGroup;
						return inner;
					}
				case AseTokenType.LeftBrace:
					return ParseVariable();
				case AseTokenType.Word:
					switch (token.Text.ToUpperInvariant())
					{
						case "TRUE":
						case "YES":
							_pos++;
							return new AstLiteral(AstLiteralType.True, token.Text);
						case "FALSE":
						case "NO":
							_pos++;
							return new AstLiteral(AstLiteralType.False, token.Text);
						case "NULL":
							_pos++;
							return new AstLiteral(AstLiteralType.Null, token.Text);
					}
					// A word followed by ( is a call, even if the word is a keyword.
					if (Next.Type == AseTokenType.LeftParen)
						return ParseCall();
					if (IsKeyword(token.Text))
						throw Error(string.Format("'{0}' cannot stand here", token.Text));
					return ParseVariable();
			}
			// At the line end the message reports a missing value; otherwise it names the token
			// that cannot stand here.
			throw Error(token.Type == AseTokenType.EOL || token.Type == AseTokenType.EOP ? "A value is missing" : string.Format("'{0}' cannot stand here", token.Text));
		}

		private AstNode ParseCall()
		{
			AstFunction call = new AstFunction(Take().Text);
			Expect(AseTokenType.LeftParen, "(");
			// "f()" has no arguments; an empty argument such as "f(1,)" fails in ParsePrimary.
			if (Peek.Type != AseTokenType.RightParen)
			{
				do
					call.Children.Add(ParseExpression());
				while (Accept(AseTokenType.Comma));
			}
			Expect(AseTokenType.RightParen, ")");
			return call;
		}

		private AstNode ParseVariable()
		{
			AstVariable variable;
			if (Accept(AseTokenType.LeftBrace))
			{
				// {expression} gives a name that is computed when the script runs.
				variable = new AstVariable(ParseExpression());
				Expect(AseTokenType.RightBrace, "}");
			}
			else
				variable = new AstVariable(Take().Text);
			while (Peek.Type == AseTokenType.LeftBracket)
			{
				_pos++;
				// AddIndex refuses a third index, so [a][b][c] fails.
				if (!variable.AddIndex(ParseExpression()))
					throw Error("A variable takes at most two indexes");
				Expect(AseTokenType.RightBracket, "]");
			}
			return variable;
		}

		#endregion

		#region Token helpers

		/// <summary>
		/// Reserved words; none of them may name a variable.
		/// </summary>
		private static readonly string[] _keywords =
		{
			"IF", "ELSEIF", "ELSE", "END", "LOOP", "WHILE", "FROM", "TO", "STEP", "RANDOM", "OPTION",
			"BREAK", "CONTINUE", "RETURN", "LOCAL", "GLOBAL", "AND", "OR", "NOT", "TRUE", "FALSE", "YES", "NO", "NULL"
		};

		private static bool IsKeyword(string word)
		{
			return Array.IndexOf(_keywords, word.ToUpperInvariant()) >= 0;
		}

		/// <summary>
		/// No bounds check; every parse loop stops at an EOL or EOP token.
		/// </summary>
		private AseTokenizer.Token Peek { get { return _tokens[_pos]; } }
		/// <summary>
		/// Clamped to the last token, so looking ahead at the end sees that token again.
		/// </summary>
		private AseTokenizer.Token Next { get { return _tokens[Math.Min(_pos + 1, _tokens.Count - 1)]; } }

		private bool AtLineEnd
		{
			// A comment counts as the end of the line, so "RETURN ' note" returns no value.
			get { return Peek.Type == AseTokenType.EOL || Peek.Type == AseTokenType.EOP || Peek.Type == AseTokenType.Comment; }
		}

		private AseTokenizer.Token Take()
		{
			return _tokens[_pos++];
		}

		private bool Accept(AseTokenType type)
		{
			if (Peek.Type != type)
				return false;
			_pos++;
			return true;
		}

		private void Expect(AseTokenType type, string what)
		{
			if (!Accept(type))
				throw Error(string.Format("'{0}' was expected", what));
		}

		private void ExpectWord(string word)
		{
			if (!IsWord(Peek, word))
				throw Error(string.Format("'{0}' was expected", word));
			_pos++;
		}

		private void SkipEols()
		{
			while (Peek.Type == AseTokenType.EOL)
				_pos++;
		}

		private static bool IsWord(AseTokenizer.Token token, string word)
		{
			return token.Type == AseTokenType.Word && string.Equals(token.Text, word, StringComparison.OrdinalIgnoreCase);
		}

		private AseScriptException Error(string message)
		{
			// Reports the line of the token where parsing stopped.
			return new AseScriptException(message, Peek.Line);
		}

		private static AstNode WithChild(AstNode node, AstNode child)
		{
			node.Children.Add(child);
			return node;
		}

		private static AstNode Binary(string op, AstNode lh, AstNode rh)
		{
			AstBinaryOperator node = new AstBinaryOperator(op);
			node.Children.Add(lh);
			node.Children.Add(rh);
			return node;
		}

		#endregion
	}
}
