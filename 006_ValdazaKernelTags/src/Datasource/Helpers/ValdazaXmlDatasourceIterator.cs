/*
 * Walks the child nodes of a ValdazaXmlDatasource, either all of them or one page. The position
 * _pos is one before the next row to read, and _max is one past the last row the walk may read,
 * clamped to the child count. MoveNext advances _pos and reloads _current through _updateCurrent.
 */
using System;
using System.Xml;
using System.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;

namespace Valdaza.Kernel.Tags.Datasource.Helpers
{
	/// <summary>
	/// ValdazaXmlDatasourceIterator. 
	/// </summary>
	public sealed class ValdazaXmlDatasourceIterator : IEnumerator
	{
		#region State
		private readonly ValdazaXmlDatasource _source;
		private readonly XmlNode _xmlSource;

		private XmlNode _current = null;
		private XmlNamedNodeMap _currentAtt = null;
		private readonly int _startPos = -1;
		private int _pos = -1;
		private readonly int _max = -1;
		#endregion

		#region Constructors

		public ValdazaXmlDatasourceIterator(ValdazaXmlDatasource source) 
		{	
			_source = source;			
			_xmlSource = _source.XmlNode;

			_startPos = -1;
			_pos = -1;
			// The unpaged iterator stops at the last child.
			_max = _xmlSource.ChildNodes.Count;

			_updateCurrent();
		}
		public ValdazaXmlDatasourceIterator(ValdazaXmlDatasource source, int page, int length, int lastPageLength) 
		{	
			_source = source;			
			_xmlSource = _source.XmlNode;

			// Example with page 2, length 10 and 50 children: _startPos and _pos are 19 and _max
			// is 30, so MoveNext yields indexes 20 to 29 and then returns false.
			_startPos = page * length - 1;
			_pos = _startPos;
			if ((_pos + length) > _xmlSource.ChildNodes.Count) 
			{
				// A short last page uses lastPageLength instead: with 25 children, page 2, length
				// 10 and lastPageLength 5, _max is 19 + 5 + 1 = 25.
				_max = _pos + lastPageLength + 1;
			} 
			else 
			{
				_max = (_pos + length) + 1;
			}

			if (_max > _xmlSource.ChildNodes.Count) 
			{
				_max = _xmlSource.ChildNodes.Count;
			}

			_updateCurrent();
		}
		#endregion

		#region methods

		/// <summary>
		/// Clamps _pos into -1.._max-1 and loads the node at _pos. At -1 nothing is loaded, so
		/// Current stays null until the first MoveNext, while for a later page the constructor
		/// loads the row just before the page.
		/// </summary>
		private void _updateCurrent() 
		{
			if (_pos < -1)
			{
				_pos = -1;
			}

			if (_pos > _max - 1) 
			{
				_pos = _max - 1;
			}

			if (_pos == -1)
				return;

			_current = _xmlSource.ChildNodes.Item(_pos);
			_currentAtt = _current.Attributes;
		}
		#endregion

		#region IEnumerator implementation
		//dirty: pass it public otherwise not visible by datasource iterator for twagfor
		public int Count 
		{
			// Rows still to be read: for the page example above, 30 - 19 - 1 = 10.
			get 
			{
				return _max - _pos - 1;
			}
		}

		public object Current 
		{
			get { return _current;}
		}

		/// <summary>
		/// False once the last item of the page (or of the source) has been read.
		/// </summary>
		public bool MoveNext() 
		{
			if (_pos + 1 >= _max)
			{
				return false;
			}
			_pos++;
			_updateCurrent();		

			return true;
		}

		public void Reset() 
		{
			_pos = _startPos;
		}
		#endregion
	}
}
