using System;
using System.Collections.Specialized;
using System.IO;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Tags;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Xunit;

namespace Backend.Tests
{
    // The page engine started as Backend.Global's Application_Start starts it (the tags, the masters named in the
    // settings, the end of the start), in this process, on a master of tag files the fixture writes.
    public sealed class TagsFixture : IDisposable
    {
        public const string Master = "demo";
        public readonly string Dir;
        public readonly ValdazaServer Server;

        public TagsFixture()
        {
            Dir = Path.Combine(Path.GetTempPath(), "tags-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Dir, "demo", "_valdaza_demo", "Resources"));
            File.WriteAllText(Path.Combine(Dir, "demo", "_valdaza_demo", "Resources", "main.xml"), MainFile);
            Directory.CreateDirectory(Path.Combine(Dir, "demo", "site1", "Upload", "_valdaza_demo", "Resources"));
            File.WriteAllText(Path.Combine(Dir, "demo", "site1", "Upload", "_valdaza_demo", "Resources", "main.xml"), SiteFile);
            Server = ValdazaServer.Server;
            AllTagsPackage.Init();
            var settings = new NameValueCollection { { "ValdazaMaster." + Master, "demo;main.xml;http://127.0.0.1/demo/" } };
            Global.RegisterMasters(Server, settings, Dir);
            Server.EndInit();
        }

        public const string MainFile = @"<resources xmlns:valdaza-dictionary='valdaza-dictionary' xmlns:valdaza-prog='valdaza-prog'>
  <dictionary name='dict' language='fr'>
    <valdaza-dictionary:entry name='key' value='Valeur globale'/>
    <valdaza-dictionary:entry name='other' value='Valeur globale'/>
  </dictionary>
  <prog name='calc' scope='Session'>
    <valdaza-prog:property name='total' type='integer' scope='Session' value='=3'/>
    <valdaza-prog:method name='twice' returnType='integer'>
      <valdaza-prog:param name='x' type='integer'/>
      <valdaza-prog:eval expression='=return x * 2'/>
    </valdaza-prog:method>
    <valdaza-prog:method name='bump'>
      <valdaza-prog:param name='step' type='integer'/>
      <valdaza-prog:assign target='=total' value='=total + step'/>
    </valdaza-prog:method>
  </prog>
</resources>";

        public const string SiteFile = @"<resources xmlns:valdaza-dictionary='valdaza-dictionary'>
  <dictionary name='dict' language='fr'>
    <valdaza-dictionary:entry name='key' value='Valeur du site'/>
  </dictionary>
</resources>";

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    public class TagsTests : IClassFixture<TagsFixture>
    {
        private readonly TagsFixture _tags;

        public TagsTests(TagsFixture tags) { _tags = tags; }

        private ValdazaSession _session()
        {
            ValdazaSite site = _tags.Server.InitSite(TagsFixture.Master, "site1");
            return _tags.Server.GetSession(Guid.NewGuid().ToString("N"), site);
        }

        private object _eval(ValdazaSession session, string text)
        {
            UbiExpression exp = session.CompileContext.Compile(text);
            using (SbfContext context = SbfContext.FromExpressionContext(session.EvalContext))
            {
                return exp.GetValue(context, null);
            }
        }

        [Fact]
        public void Dictionary_EntryReadInAnExpression_MasterDictionaryAsFallback()
        {
            ValdazaSession session = _session();
            Assert.Equal("Valeur du site", _eval(session, "dict.key"));
            Assert.Equal("Valeur globale", _eval(session, "dict.other"));
        }

        [Fact]
        public void Prog_PropertyMethodAndStatementsCompiledAndEvaluated_UnknownMethodIsACompileError()
        {
            ValdazaSession session = _session();
            Assert.Equal(3, _eval(session, "calc.total"));
            Assert.Equal(8, _eval(session, "calc.twice(4)"));
            _eval(session, "calc.bump(5)");
            Assert.Equal(8, _eval(session, "calc.total"));
            Assert.Equal(3, _eval(_session(), "calc.total"));

            var error = Assert.ThrowsAny<Exception>(() => session.CompileContext.Compile("calc.nope(1)"));
            Assert.Contains("nope", error.ToString());
        }
    }
}
