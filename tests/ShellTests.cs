/*
 * Tests the shell helpers. ProcessingControlDisable turns a control off for its lifetime and
 * restores its earlier state. BrataniaPluginsLoader finds extension classes in the DLLs of a
 * folder through the assembly-level Factory attribute. PluginViewerHelper hands out temp files.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Bratania.Shell.Plugins;
using Bratania.Shell.Winform;
using Xunit;

[assembly: BrataniaPluginsExtension.Factory(typeof(Backend.Tests.SamplePlugin))]

namespace Backend.Tests
{
    public class SamplePlugin : BrataniaPluginsExtension
    {
        /// <summary>
        /// The base class keeps the loader; the loader test checks that it is the very loader that
        /// created the plugin.
        /// </summary>
        public SamplePlugin(BrataniaPluginsLoader loader) : base(loader) { }
    }

    public class ShellTests
    {
        [Fact]
        public void ProcessingControlDisable_KeepsControlOffAndRestoresItsStateOnce()
        {
            using (var control = new Control())
            {
                var disabler = new ProcessingControlDisable(control);
                Assert.False(control.Enabled);
                // Dispose restores the Enabled state the control had when the disabler was
                // created.
                disabler.Dispose();
                Assert.True(control.Enabled);

                control.Enabled = false;
                // A second Dispose changes nothing, so the restore happens only once.
                disabler.Dispose();
                Assert.False(control.Enabled);

                // The control was already off when this disabler was made, so disposing it leaves
                // the control off.
                using (new ProcessingControlDisable(control)) { }
                Assert.False(control.Enabled);
            }
        }

        [Fact]
        public void PluginsLoader_FindsExtensionsOfItsFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // A copy of the test assembly itself carries the Factory attribute that registers
                // SamplePlugin.
                File.Copy(typeof(SamplePlugin).Assembly.Location, Path.Combine(dir, "Sample.dll"));
                // A file that is not an assembly does not stop the loader from finding plugins in
                // the other files.
                File.WriteAllText(Path.Combine(dir, "Broken.dll"), "not an assembly");
                var loader = new BrataniaPluginsLoader(dir);

                var plugin = loader.GetPlugin(typeof(BrataniaPluginsExtension));
                Assert.IsType<SamplePlugin>(plugin);
                Assert.Same(loader, ((SamplePlugin)plugin).Loader);
                // Asking by the concrete type returns the same instance, not a new plugin.
                Assert.Same(plugin, loader.GetPlugin(typeof(SamplePlugin)));
                Assert.Null(loader.GetPlugin(typeof(IDisposable)));
                Assert.False(loader.HasPlugin(typeof(IDisposable)));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
            // Once the folder is gone, creating the loader or querying it throws
            // DirectoryNotFoundException.
            Assert.Throws<DirectoryNotFoundException>(() => new BrataniaPluginsLoader(dir).HasPlugin(typeof(object)));
        }

        [Fact]
        public void PluginViewerHelper_HandsOutANewEmptyFileEachCall()
        {
            string first = PluginViewer.PluginViewerHelper.GetSdTempFileName();
            string second = PluginViewer.PluginViewerHelper.GetSdTempFileName();
            try
            {
                Assert.NotEqual(first, second);
                Assert.Equal(0, new FileInfo(first).Length);
                Assert.Equal(0, new FileInfo(second).Length);
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }
    }
}
