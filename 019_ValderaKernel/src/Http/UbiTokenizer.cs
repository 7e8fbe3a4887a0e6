namespace Valdera.Kernel.Http
{
    /// <summary>
    /// Walks the tokens of a text separated by any of the delimiter characters; empty tokens are
    /// skipped.
    /// </summary>
    public class UbiTokenizer
    {
        private readonly string[] _tokens;
        private int _index = -1;

        public UbiTokenizer(string text, string delimiters)
        {
            _tokens = (text ?? "").Split(delimiters.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        }

        public bool MoveNext()
        {
            if (_index < _tokens.Length)
                _index++;
            return _index < _tokens.Length;
        }

        public object CurrentToken
        {
            get { return _tokens[_index]; }
        }
    }
}
