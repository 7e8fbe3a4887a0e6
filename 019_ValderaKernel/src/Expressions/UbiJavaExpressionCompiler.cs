using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Expressions
{
    /// <summary>
    /// Compiles expressions written in a subset of Java: literals (numbers, 'text' or "text",
    /// true, false, null), names, members and calls ("a.b", "a.b(x)", "f(x)"), parentheses and
    /// the operators of UbiJavaOperatorExpression. What a name designates is asked of the
    /// virtual Make* methods, which an engine overrides. Type names are looked up in the imported
    /// packages (namespaces) and the world's domains.
    /// </summary>
    public class UbiJavaExpressionCompiler : UbiExpressionCompiler
    {
        private readonly UbiBaseWorld _world;
        private readonly List<string> _importedPackages = new List<string>();
        private readonly Dictionary<string, UbiDomain> _domains = new Dictionary<string, UbiDomain>();

        /// <summary>
        /// A compiler of the world's domains; none when the world is null.
        /// </summary>
        public UbiJavaExpressionCompiler(UbiBaseWorld world)
        {
            _world = world;
            _domains["void"] = UbiDomain.ForType(typeof(void));
            _domains["string"] = UbiString.DefaultDomain;
            _domains["integer"] = UbiInteger.Int32Domain;
            _domains["boolean"] = UbiBoolean.DefaultDomain;
            _domains["double"] = UbiDouble.DefaultDomain;
            _domains["byte"] = UbiDomain.ForType(typeof(byte));
            _domains["short"] = UbiDomain.ForType(typeof(short));
            _domains["long"] = UbiDomain.ForType(typeof(long));
            _domains["float"] = UbiDomain.ForType(typeof(float));
            _domains["object"] = UbiDomain.ForType(typeof(object));
        }

        /// <summary>
        /// Makes the types of the namespace known by their short names.
        /// </summary>
        public void AddImportedPackage(string packageName)
        {
            lock (_importedPackages)
            {
                if (!_importedPackages.Contains(packageName))
                {
                    _importedPackages.Add(packageName);
                }
            }
        }

        /// <summary>
        /// The domain a type name designates: a basic type ("string", "integer", "boolean",
        /// "void"...), a domain of the world, or a .NET type of an imported package or named in
        /// full; null when none.
        /// </summary>
        public override UbiDomain CompileDomain(string name)
        {
            UbiDomain domain;
            if (_domains.TryGetValue(name, out domain))
            {
                return domain;
            }
            domain = _world == null ? null : _world.LookupDomain(name);
            if (domain != null)
            {
                return domain;
            }
            Type type = LookupType(name);
            return type == null ? null : UbiDomain.ForType(type);
        }

        private Type LookupType(string name)
        {
            Type type = FindType(name);
            string[] packages;
            lock (_importedPackages)
            {
                packages = _importedPackages.ToArray();
            }
            for (int i = 0; i < packages.Length && type == null; i++)
            {
                type = FindType(packages[i] + "." + name);
            }
            return type;
        }

        /// <summary>
        /// The type of that full name, a nested type being named with dots too ("Outer.Inner").
        /// </summary>
        private static Type FindType(string fullName)
        {
            for (string name = fullName; name != null; )
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(name, false);
                    if (type != null)
                    {
                        return type;
                    }
                }
                int dot = name.LastIndexOf('.');
                name = dot < 0 ? null : name.Substring(0, dot) + "+" + name.Substring(dot + 1);
            }
            return null;
        }

        /// <summary>
        /// Compiles the text; thisDomain, when given, is the domain of the "this" object, whose
        /// members are then found by their plain names. Throws a UbiException on a text that is
        /// not an expression or names nothing.
        /// </summary>
        public UbiExpression ParseExpression(UbiCompilationContext compileContext, string expression, UbiDomain thisDomain)
        {
            UbiExpression result = new Parser(this, compileContext, thisDomain, expression).ParseAll();
            if (!result.HasFormula)
            {
                result.ExpressionFormula = expression;
            }
            return result;
        }

        /// <summary>
        /// What the name designates in the context, or null.
        /// </summary>
        public object ResolveName(UbiCompilationContext compileContext, string name)
        {
            return compileContext == null ? null : compileContext.ResolveName(name);
        }

        /// <summary>
        /// The expression of a name alone: what the context resolves it to, else a type.
        /// </summary>
        public virtual UbiExpression MakeVariableGet(UbiCompilationContext compileContext, string variableName)
        {
            UbiExpression expression = ResolveName(compileContext, variableName) as UbiExpression;
            return expression ?? TryMakeVariableGet(compileContext, variableName, true);
        }

        /// <summary>
        /// The name of a type as an expression (whose members are static); null when the name is
        /// no type, or a UbiException when mustExist.
        /// </summary>
        public UbiExpression TryMakeVariableGet(UbiCompilationContext compileContext, string variableName, bool mustExist)
        {
            Type type = LookupType(variableName);
            if (type != null)
            {
                return new UbiJavaTypeExpression(UbiDomain.ForType(type));
            }
            if (mustExist)
            {
                throw new UbiException("Unknown name " + variableName);
            }
            return null;
        }

        /// <summary>
        /// The read of a field or property of the target's value; null when the target's type is
        /// known and has no such member. On a target of unknown type (object) the member is found
        /// when evaluated, except on "this", whose members must be known.
        /// </summary>
        public virtual UbiExpression MakePropertyGet(UbiCompilationContext compileContext, UbiExpression target, string name)
        {
            UbiDomain typeConstant = target.TypeConstant;
            Type type = typeConstant != null ? typeConstant.Type : target.Domain == null ? typeof(object) : target.Domain.Type;
            MemberInfo member = UbiJavaMembers.FindField(type, name, typeConstant != null);
            if (member == null && (type != typeof(object) || target is UbiThisExpression || typeConstant != null))
            {
                return null;
            }
            return new UbiJavaFieldExpression(target, name, member);
        }

        /// <summary>
        /// The call of a method of the target's value; null when the target's type is known and
        /// has no such method. On a target of unknown type (object) the method is found when
        /// evaluated, except on "this".
        /// </summary>
        public virtual UbiExpression MakeMethodCall(UbiCompilationContext compileContext, UbiExpression target, string name, UbiExpression[] args)
        {
            UbiDomain typeConstant = target.TypeConstant;
            Type type = typeConstant != null ? typeConstant.Type : target.Domain == null ? typeof(object) : target.Domain.Type;
            MethodInfo[] methods = UbiJavaMembers.FindMethods(type, name, args.Length, typeConstant != null);
            if (methods.Length == 0)
            {
                if (type != typeof(object) || target is UbiThisExpression || typeConstant != null)
                {
                    return null;
                }
                methods = null;
            }
            return new UbiJavaMethodExpression(target, name, args, methods);
        }

        /// <summary>
        /// The call of a function named alone, "f(x)": a static method of an imported type.
        /// </summary>
        public virtual UbiExpression MakeGlobalMethodCall(UbiCompilationContext compileContext, string methodName, UbiExpression[] args)
        {
            UbiExpression expression = TryMakeGlobalMethodCall(compileContext, methodName, args);
            if (expression == null)
            {
                throw new UbiException("Unknown function " + methodName);
            }
            return expression;
        }

        /// <summary>
        /// The call of a static method of that name of a type of the imported packages, as a
        /// static import makes it callable alone; null when none has it.
        /// </summary>
        public UbiExpression TryMakeGlobalMethodCall(UbiCompilationContext compileContext, string methodName, UbiExpression[] args)
        {
            string[] packages;
            lock (_importedPackages)
            {
                packages = _importedPackages.ToArray();
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && type.IsPublic && Array.IndexOf(packages, type.Namespace) >= 0)
                    {
                        MethodInfo[] methods = UbiJavaMembers.FindMethods(type, methodName, args.Length, true);
                        if (methods.Length > 0)
                        {
                            return new UbiJavaMethodExpression(new UbiJavaTypeExpression(UbiDomain.ForType(type)), methodName, args, methods);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A recursive descent parser of one expression text.
        /// </summary>
        private sealed class Parser
        {
            private readonly UbiJavaExpressionCompiler _compiler;
            private readonly UbiCompilationContext _context;
            private readonly UbiDomain _thisDomain;
            private readonly string _text;
            private int _pos;

            internal Parser(UbiJavaExpressionCompiler compiler, UbiCompilationContext context, UbiDomain thisDomain, string text)
            {
                _compiler = compiler;
                _context = context;
                _thisDomain = thisDomain;
                _text = text;
            }

            internal UbiExpression ParseAll()
            {
                SkipBlanks();
                if (string.CompareOrdinal(_text, _pos, "return", 0, 6) == 0 && (_pos + 6 == _text.Length || char.IsWhiteSpace(_text[_pos + 6])))
                {
                    _pos += 6;
                    SkipBlanks();
                    return new UbiReturnExpression(_pos < _text.Length ? ParseAll() : null);
                }
                UbiExpression result = ParseConditional();
                SkipBlanks();
                if (_pos < _text.Length)
                {
                    throw Error("unexpected '" + _text[_pos] + "'");
                }
                return result;
            }

            private UbiException Error(string message)
            {
                return new UbiException("Invalid expression \"" + _text + "\" at " + _pos + ": " + message);
            }

            private void SkipBlanks()
            {
                while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                {
                    _pos++;
                }
            }

            /// <summary>
            /// Consumes the operator when it comes next (and is not the start of a longer one).
            /// </summary>
            private bool Accept(string op)
            {
                SkipBlanks();
                if (string.CompareOrdinal(_text, _pos, op, 0, op.Length) != 0)
                {
                    return false;
                }
                int end = _pos + op.Length;
                char next = end < _text.Length ? _text[end] : '\0';
                if ((op == "<" || op == ">" || op == "!" || op == "=") && next == '='
                    || (op == "&" && next == '&') || (op == "|" && next == '|'))
                {
                    return false;
                }
                _pos = end;
                return true;
            }

            private UbiExpression ParseConditional()
            {
                UbiExpression condition = ParseBinary(0);
                if (!Accept("?"))
                {
                    return condition;
                }
                UbiExpression then = ParseConditional();
                if (!Accept(":"))
                {
                    throw Error("':' expected");
                }
                return new UbiJavaOperatorExpression("?", condition, then, ParseConditional());
            }

            private static readonly string[][] _levels =
            {
                new[] { "||" },
                new[] { "&&" },
                new[] { "==", "!=" },
                new[] { "<=", ">=", "<", ">" },
                new[] { "+", "-" },
                new[] { "*", "/", "%" }
            };

            /// <summary>
            /// The operators of a level and above, left-associative.
            /// </summary>
            private UbiExpression ParseBinary(int level)
            {
                if (level == _levels.Length)
                {
                    return ParseUnary();
                }
                UbiExpression left = ParseBinary(level + 1);
                bool found = true;
                while (found)
                {
                    found = false;
                    foreach (string op in _levels[level])
                    {
                        if (Accept(op))
                        {
                            left = new UbiJavaOperatorExpression(op, left, ParseBinary(level + 1), null);
                            found = true;
                            break;
                        }
                    }
                }
                return left;
            }

            private UbiExpression ParseUnary()
            {
                if (Accept("!"))
                {
                    return new UbiJavaOperatorExpression("!", ParseUnary(), null, null);
                }
                if (Accept("-"))
                {
                    return new UbiJavaOperatorExpression("-", ParseUnary(), null, null);
                }
                return ParsePostfix(ParsePrimary());
            }

            /// <summary>
            /// The members and calls that follow a primary expression.
            /// </summary>
            private UbiExpression ParsePostfix(UbiExpression target)
            {
                while (Accept("."))
                {
                    string name = ParseName();
                    UbiExpression member;
                    if (Accept("("))
                    {
                        UbiExpression[] args = ParseArguments();
                        member = _compiler.MakeMethodCall(_context, target, name, args);
                        if (member == null)
                        {
                            throw Error("no method " + name + " in " + target.Format(false));
                        }
                    }
                    else
                    {
                        member = _compiler.MakePropertyGet(_context, target, name);
                        if (member == null)
                        {
                            throw Error("no member " + name + " in " + target.Format(false));
                        }
                    }
                    target = member;
                }
                return target;
            }

            private UbiExpression[] ParseArguments()
            {
                List<UbiExpression> args = new List<UbiExpression>();
                if (!Accept(")"))
                {
                    do
                    {
                        args.Add(ParseConditional());
                    }
                    while (Accept(","));
                    if (!Accept(")"))
                    {
                        throw Error("')' expected");
                    }
                }
                return args.ToArray();
            }

            private string ParseName()
            {
                SkipBlanks();
                int start = _pos;
                while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_' || _text[_pos] == '$'))
                {
                    _pos++;
                }
                if (start == _pos || char.IsDigit(_text[start]))
                {
                    throw Error("name expected");
                }
                return _text.Substring(start, _pos - start);
            }

            private UbiExpression ParsePrimary()
            {
                SkipBlanks();
                if (_pos >= _text.Length)
                {
                    throw Error("unexpected end");
                }
                char c = _text[_pos];
                if (Accept("("))
                {
                    UbiExpression inner = ParseConditional();
                    if (!Accept(")"))
                    {
                        throw Error("')' expected");
                    }
                    return inner;
                }
                if (c == '\'' || c == '"')
                {
                    return new UbiConstantExpression(ParseString(c));
                }
                if (char.IsDigit(c))
                {
                    return new UbiConstantExpression(ParseNumber());
                }
                string name = ParseName();
                switch (name)
                {
                    case "true":
                        return new UbiConstantExpression(true);
                    case "false":
                        return new UbiConstantExpression(false);
                    case "null":
                        return new UbiConstantExpression(null);
                }
                UbiExpression qualified = ParseQualifiedType(name);
                if (qualified != null)
                {
                    return qualified;
                }
                if (Accept("("))
                {
                    UbiExpression[] args = ParseArguments();
                    UbiExpression call = _thisDomain == null ? null : _compiler.MakeMethodCall(_context, new UbiThisExpression(_thisDomain), name, args);
                    return call ?? _compiler.MakeGlobalMethodCall(_context, name, args);
                }
                UbiExpression member = _thisDomain == null ? null : _compiler.MakePropertyGet(_context, new UbiThisExpression(_thisDomain), name);
                return member ?? _compiler.MakeVariableGet(_context, name);
            }

            /// <summary>
            /// A type named in full after its first name ("System.Xml.XmlElement"): the longest
            /// dotted name that is a type; null (and nothing read) when none is.
            /// </summary>
            private UbiExpression ParseQualifiedType(string name)
            {
                int start = _pos;
                int end = start;
                Type type = null;
                while (Accept(".") && _pos < _text.Length && (char.IsLetter(_text[_pos]) || _text[_pos] == '_'))
                {
                    name += "." + ParseName();
                    Type found = FindType(name);
                    if (found != null)
                    {
                        type = found;
                        end = _pos;
                    }
                }
                _pos = type == null ? start : end;
                return type == null ? null : new UbiJavaTypeExpression(UbiDomain.ForType(type));
            }

            /// <summary>
            /// A text between quotes; a backslash escapes the next character (\n and \t are a
            /// new line and a tab).
            /// </summary>
            private string ParseString(char quote)
            {
                StringBuilder sb = new StringBuilder();
                _pos++;
                while (_pos < _text.Length && _text[_pos] != quote)
                {
                    char c = _text[_pos++];
                    if (c == '\\' && _pos < _text.Length)
                    {
                        c = _text[_pos++];
                        c = c == 'n' ? '\n' : c == 't' ? '\t' : c;
                    }
                    sb.Append(c);
                }
                if (_pos >= _text.Length)
                {
                    throw Error("unterminated text");
                }
                _pos++;
                return sb.ToString();
            }

            /// <summary>
            /// An int, a long (too big for an int, or ending with L) or a double (with a point).
            /// </summary>
            private object ParseNumber()
            {
                int start = _pos;
                while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
                {
                    _pos++;
                }
                string digits = _text.Substring(start, _pos - start);
                if (digits.IndexOf('.') >= 0)
                {
                    return double.Parse(digits, CultureInfo.InvariantCulture);
                }
                if (_pos < _text.Length && (_text[_pos] == 'L' || _text[_pos] == 'l'))
                {
                    _pos++;
                    return long.Parse(digits, CultureInfo.InvariantCulture);
                }
                long value = long.Parse(digits, CultureInfo.InvariantCulture);
                return value <= int.MaxValue ? (object)(int)value : value;
            }
        }
    }
}
