/*
 * Gathers rendered output as plain text in memory. Write appends to a buffer, and ToString returns
 * everything written so far.
 */
using System;
using System.Text;
using Valdaza.Kernel.Tools.Error;
using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdaza.Kernel.Core.Connector;
using Valdera.Kernel.Xml;
using Valdaza.Kernel.Tools.Config;
using Valdaza.Kernel.Core.Core;
using Valdaza.Kernel.Core.Resource;

namespace Valdaza.Kernel.Core.Render
{
    public class StringCanvas : Canvas
    {
				private readonly StringBuilder _buffer;

    		public StringCanvas(RenderingContext ctx)
				{
						// Starts at 5000 characters of capacity and grows as needed.
						_buffer = new StringBuilder(5000);
				}

				public void Write(String s)
				{
						_buffer.Append(s);
				}

				public override String ToString()
				{
						return _buffer.ToString();
				}

				public void Replace(Canvas canvas)
				{
				}

				/// <summary>
				/// Returns this same instance, so writes through the result land in the same
				/// buffer.
				/// </summary>
				public Canvas Copy()
				{
						return this;
				}

				public void Empty()
				{
				}

				public void EndRendering(RenderingContext ctx)
				{
				}

				public void BeginRendering(RenderingContext ctx)
				{
				}

				/// <summary>
				/// Only flushes the connector's stream; the buffered text is not written there and
				/// must be read with ToString.
				/// </summary>
				public void Flush(ValdazaConnector connector)
				{
						connector.OutputStream.Flush();
				}

				public void SaveContext()
				{
				}

				public void UndoSaveContext()
				{
				}

				public void RestoreContext()
				{
				}

    }
}
