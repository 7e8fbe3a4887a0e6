namespace Valdaza.Kernel.Core.Render
{
    /// <summary>
    /// Result of an element's BeginRender/EndRender/RenderChild. The engine renders the children
    /// only when BeginRender returns Ok; the other names are the ones the tag classes use.
    /// </summary>
    public enum ValdazaRenderResult
    {
        /// <summary>Normal processing: the children are rendered.</summary>
        Ok = 0,
        /// <summary>Same as Ok.</summary>
        RENDER_OK = Ok,
        /// <summary>Same as Ok: go on with the children.</summary>
        DoChildren = Ok,
        /// <summary>Same as Ok: go on with normal processing.</summary>
        Continue = Ok,
        /// <summary>The element rendered nothing and its children are skipped.</summary>
        DoNotRenderAndSkipChildren = 1,
        /// <summary>The element rendered its whole block itself; the children are skipped.</summary>
        BLOCK_RENDERED = DoNotRenderAndSkipChildren,
        /// <summary>The rendering is complete; the children are skipped.</summary>
        DONE = DoNotRenderAndSkipChildren
    }
}
