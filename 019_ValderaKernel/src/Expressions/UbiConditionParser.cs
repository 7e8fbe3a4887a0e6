using System;
using System.Globalization;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// Parses the conditions and property lists of queries on a class, for example
    /// "CodeApplication='X' and not (Size &gt; 10 or Date &lt;= timestamp(2024-01-15 09:30:00))".
    /// Names are the class's properties; literals are quoted strings, numbers, null, true, false,
    /// or a function such as timestamp(...) whose text is read by the domain of the property it
    /// is compared with.
    /// </summary>
    public sealed class UbiConditionParser
    {
        private readonly UbiBaseObject.Factory _factory;
        private readonly string _text;
        private int _pos;

        private UbiConditionParser(UbiBaseObject.Factory factory, string text)
        {
            _factory = factory;
            _text = text;
        }

        /// <summary>
        /// The tree of a condition; throws a UbiException on a syntax error or an unknown name.
        /// </summary>
        public static UbiExpression Parse(UbiBaseObject.Factory factory, string condition)
        {
            UbiConditionParser parser = new UbiConditionParser(factory, condition);
            UbiExpression result = parser.ParseOr();
            parser.SkipBlanks();
            if (parser._pos < condition.Length)
            {
                throw parser.Error("unexpected text");
            }
            return result;
        }

        /// <summary>
        /// The properties named in a comma-separated list, as property expressions.
        /// </summary>
        public static UbiPropertyExpression[] ParsePropertyList(UbiBaseObject.Factory factory, string names)
        {
            string[] parts = names.Split(',');
            UbiPropertyExpression[] result = new UbiPropertyExpression[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                result[i] = new UbiPropertyExpression(new UbiConditionParser(factory, parts[i].Trim()).FindProperty(), null);
            }
            return result;
        }

        private UbiExpression ParseOr()
        {
            UbiExpression left = ParseAnd();
            while (AcceptWord("or") || Accept("||"))
            {
                left = new UbiOperatorExpression("or", left, ParseAnd());
            }
            return left;
        }

        private UbiExpression ParseAnd()
        {
            UbiExpression left = ParseNot();
            while (AcceptWord("and") || Accept("&&"))
            {
                left = new UbiOperatorExpression("and", left, ParseNot());
            }
            return left;
        }

        private UbiExpression ParseNot()
        {
            if (AcceptWord("not") || Accept("!"))
            {
                return new UbiOperatorExpression("not", ParseNot(), null);
            }
            if (Accept("("))
            {
                UbiExpression inner = ParseOr();
                if (!Accept(")"))
                {
                    throw Error("')' expected");
                }
                return inner;
            }
            UbiExpression left = ParseOperand();
            string op = ParseComparator();
            if (op == null)
            {
                return left;
            }
            UbiExpression right = ParseOperand();
            return new UbiOperatorExpression(op, Typed(left, right), Typed(right, left));
        }

        private string ParseComparator()
        {
            string[] comparators = { "<>", "!=", "<=", ">=", "==", "=", "<", ">" };
            foreach (string comparator in comparators)
            {
                if (Accept(comparator))
                {
                    return comparator == "!=" ? "<>" : comparator == "==" ? "=" : comparator;
                }
            }
            return null;
        }

        private UbiExpression ParseOperand()
        {
            SkipBlanks();
            if (_pos >= _text.Length)
            {
                throw Error("operand expected");
            }
            char c = _text[_pos];
            if (c == '\'' || c == '"')
            {
                return new Literal(ReadQuoted(), false);
            }
            if (Char.IsDigit(c) || c == '-' || c == '.')
            {
                int start = _pos++;
                while (_pos < _text.Length && (Char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
                {
                    _pos++;
                }
                return new Literal(_text.Substring(start, _pos - start), true);
            }
            int nameStart = _pos;
            string name = ReadName();
            if (name.Length == 0)
            {
                throw Error("operand expected");
            }
            SkipBlanks();
            if (_pos < _text.Length && _text[_pos] == '(')
            {
                return new Literal(ReadFunctionText(), false);
            }
            switch (name.ToLowerInvariant())
            {
                case "null":
                    return new UbiConstantExpression(null);
                case "true":
                    return new UbiConstantExpression(true);
                case "false":
                    return new UbiConstantExpression(false);
            }
            _pos = nameStart;
            return new UbiPropertyExpression(FindProperty(), null);
        }

        /// <summary>
        /// A literal compared with a property takes the property's type; otherwise a number
        /// literal is a decimal and any other literal a string.
        /// </summary>
        private static UbiExpression Typed(UbiExpression operand, UbiExpression other)
        {
            Literal literal = operand as Literal;
            if (literal == null)
            {
                return operand;
            }
            UbiPropertyExpression property = other as UbiPropertyExpression;
            if (property != null)
            {
                return new UbiConstantExpression(property.Property.RawDomain.ParseValue(literal.Text));
            }
            if (literal.IsNumber)
            {
                return new UbiConstantExpression(Decimal.Parse(literal.Text, CultureInfo.InvariantCulture));
            }
            return new UbiConstantExpression(literal.Text);
        }

        /// <summary>
        /// The property named at the current position.
        /// </summary>
        private UbiProperty FindProperty()
        {
            string name = ReadName();
            // As SQL reads a column's name, a property's name is read whatever its case.
            UbiProperty property = _factory.GetProperty(name) ?? Array.Find(_factory.Properties, p => String.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (property == null)
            {
                throw Error("unknown property '" + name + "' in " + _factory.Name);
            }
            return property;
        }

        private string ReadName()
        {
            int start = _pos;
            while (_pos < _text.Length && (Char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_'))
            {
                _pos++;
            }
            return _text.Substring(start, _pos - start);
        }

        /// <summary>
        /// A quoted string; the quote is escaped by doubling it or with a backslash.
        /// </summary>
        private string ReadQuoted()
        {
            char quote = _text[_pos++];
            StringBuilder sb = new StringBuilder();
            while (_pos < _text.Length)
            {
                char c = _text[_pos++];
                if (c == '\\' && _pos < _text.Length)
                {
                    sb.Append(_text[_pos++]);
                }
                else if (c == quote && _pos < _text.Length && _text[_pos] == quote)
                {
                    sb.Append(quote);
                    _pos++;
                }
                else if (c == quote)
                {
                    return sb.ToString();
                }
                else
                {
                    sb.Append(c);
                }
            }
            throw Error("unterminated string");
        }

        /// <summary>
        /// The text between the parentheses of a function literal, unquoted if it is quoted.
        /// </summary>
        private string ReadFunctionText()
        {
            _pos++;
            SkipBlanks();
            if (_pos < _text.Length && (_text[_pos] == '\'' || _text[_pos] == '"'))
            {
                string quoted = ReadQuoted();
                if (!Accept(")"))
                {
                    throw Error("')' expected");
                }
                return quoted;
            }
            int end = _text.IndexOf(')', _pos);
            if (end < 0)
            {
                throw Error("')' expected");
            }
            string text = _text.Substring(_pos, end - _pos).Trim();
            _pos = end + 1;
            return text;
        }

        private bool Accept(string token)
        {
            SkipBlanks();
            if (String.CompareOrdinal(_text, _pos, token, 0, token.Length) != 0)
            {
                return false;
            }
            _pos += token.Length;
            return true;
        }

        /// <summary>
        /// A keyword, in any case, not followed by a letter or digit ("or" is not the start of
        /// "order").
        /// </summary>
        private bool AcceptWord(string word)
        {
            SkipBlanks();
            int end = _pos + word.Length;
            if (end > _text.Length || String.Compare(_text, _pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }
            if (end < _text.Length && (Char.IsLetterOrDigit(_text[end]) || _text[end] == '_'))
            {
                return false;
            }
            _pos = end;
            return true;
        }

        private void SkipBlanks()
        {
            while (_pos < _text.Length && Char.IsWhiteSpace(_text[_pos]))
            {
                _pos++;
            }
        }

        private UbiException Error(string message)
        {
            return new UbiException("Invalid condition '" + _text + "' at " + _pos + ": " + message);
        }

        /// <summary>
        /// A literal's text, typed once the parser knows what it is compared with.
        /// </summary>
        private sealed class Literal : UbiExpression
        {
            internal readonly string Text;
            internal readonly bool IsNumber;

            internal Literal(string text, bool isNumber)
            {
                Text = text;
                IsNumber = isNumber;
            }

            protected internal override object GetValue(SbfContext context, object thisObj)
            {
                return Text;
            }
        }
    }
}
