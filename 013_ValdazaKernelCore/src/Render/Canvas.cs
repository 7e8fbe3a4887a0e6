using Valdaza.Kernel.Core.Connector;

namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// Output surface of a rendering context: the device writes into it while rendering and it is
    /// flushed to the connector at the end. Context saves bracket each element so a failed
    /// element can be undone.
    /// </summary>
    public interface Canvas
    {
        /// <summary>Appends raw text.</summary>
        void Write(string s);

        /// <summary>Replaces the content of this canvas by the one of another canvas.</summary>
        void Replace(Canvas canvas);

        /// <summary>Returns a copy of the canvas.</summary>
        Canvas Copy();

        /// <summary>Empties the canvas.</summary>
        void Empty();

        /// <summary>Called when the rendering of a page starts.</summary>
        void BeginRendering(RenderingContext ctx);

        /// <summary>Called when the rendering of a page ends.</summary>
        void EndRendering(RenderingContext ctx);

        /// <summary>Writes the content to the connector.</summary>
        void Flush(ValdazaConnector connector);

        /// <summary>Saves the current output state before an element is rendered.</summary>
        void SaveContext();

        /// <summary>Drops the last saved state (the element rendered without error).</summary>
        void UndoSaveContext();

        /// <summary>Goes back to the last saved state (the element failed).</summary>
        void RestoreContext();
    }
}
