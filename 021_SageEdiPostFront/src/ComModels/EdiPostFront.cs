/*
 * COM-visible entry point that a host creates first and then asks for an IEdiPostFrontManager. Its
 * constructor prepares the current AppDomain in two ways. It hooks a resolver that answers
 * assembly loads from a fixed set of referenced assemblies, and it makes sure the domain's
 * evidence carries a Url. Each Create method only forwards its arguments to
 * EdiPostFrontManagerFactory, either through the general call that takes an enAuthorisationType or
 * through the CloudId one.
 */
using Sage.CloudID.OAuthClient.WPF;
using Sage.CloudID.OAuthClient;
using SageID.OAuthClientLibrary.Interfaces;
using SageID.OAuthClientLibrary;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Threading;
using Sage.EdiPostFront.ComModels;

namespace Sage.EdiPostFront.ComModels
{
    [Guid("753745F4-B94C-4AF2-ACA7-017F24FC09A5")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class EdiPostFront
    {
        public EdiPostFront()
        {
            // Hooked before anything else so that loads failing later in this constructor or in
            // the Create calls reach the handler; every new instance adds one more subscription to
            // the same domain event.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            AppDomain domain = Thread.GetDomain();
            Evidence evidence = domain.Evidence;
            // Host evidence is read and added through the forms every runtime has (Mono lacks the
            // generic GetHostEvidence<T> and AddHostEvidence<T>).
            bool hasUrl = false;
            var hosts = evidence.GetHostEnumerator();
            while (hosts.MoveNext())
                hasUrl |= hosts.Current is Url;
            if (!hasUrl)
            {
                // The Url comes from the host process's executable path, not from this library's
                // own file.
                string fileName = Process.GetCurrentProcess().MainModule.FileName;
                Evidence ev = new Evidence();
                ev.AddHost(new Url(fileName));
                // AppDomain.Evidence has no setter, so the domain's private _SecurityIdentity
                // field is written by reflection; the new evidence set holds only this Url and
                // takes the place of the whole previous set.
                FieldInfo fi = domain.GetType().GetField("_SecurityIdentity", BindingFlags.Instance | BindingFlags.NonPublic);
                fi.SetValue(domain, ev);
            }
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // The typeof expressions tie each listed assembly to this one; the array is rebuilt on
            // every resolve call.
            var assemblies = new[] {
                typeof(Newtonsoft.Json.JsonReader).Assembly
                , typeof(System.Text.Encodings.Web.HtmlEncoder).Assembly
                , typeof(System.Runtime.CompilerServices.Unsafe).Assembly
                , typeof(System.Buffers.ArrayPool<>).Assembly
                , typeof(Sage.CloudID.OAuthClient.OAuth).Assembly
                , typeof(Sage.CloudID.OAuthClient.IOAuth).Assembly
                , typeof(Sage.CloudID.OAuthClient.WPF.Auth0WPFClientFactory).Assembly
                , typeof(SageID.OAuthClientLibrary.OAuth).Assembly
                , typeof(SageID.OAuthClientLibrary.Interfaces.OAuthOptions).Assembly
            };

            var bindingAssemblyName = new AssemblyName(args.Name);
            // A request matches when ReferenceMatchesDefinition accepts a listed assembly's name
            // for the requested reference; the first match in array order wins.
            var foundAssembly = assemblies.FirstOrDefault(item => AssemblyName.ReferenceMatchesDefinition(item.GetName(), bindingAssemblyName));
            if (foundAssembly != null)
            {
                return foundAssembly;
            }
            // Returning null for this assembly's resources, whatever name it is built under, lets the
            // runtime fall back to the neutral culture.
            if (args.Name.StartsWith(typeof(EdiPostFront).Assembly.GetName().Name + ".resources"))
            {
                return null;
            }
            // Every other name ends here in an exception whose message carries the full requested
            // name.
            throw new NotImplementedException("Erreur resolution Assembly: " + args.Name);
        }

        public IEdiPostFrontManager CreateManager(enEnvironement environement, string scope, string cle)
        {
            // An empty customer code is passed on rather than null.
            var customerCode = string.Empty;
            return CreateManager(environement, scope, cle, customerCode);
        }

        public IEdiPostFrontManager CreateManager(enEnvironement environement, string scope, string cle, string customerCode)
        {
            // The key cle goes into the clientId slot, as the argument order of
            // CreatePostFrontManagerAuthType shows, with SageIDOAUth as auth type and an empty
            // audience.
            return EdiPostFrontManagerFactory.CreateEdiPostFrontManager(enAuthorisationType.SageIDOAUth, environement, cle, customerCode, string.Empty, scope);
        }

        public IEdiPostFrontManager CreatePostFrontManager(enEnvironement environement, string clientId, string customerCode)
        {
            return EdiPostFrontManagerFactory.CreateCloudIdEdiPostFrontManager(environement, clientId, customerCode);
        }
        public IEdiPostFrontManager CreatePostFrontManagerWithAudience(enEnvironement environement, string scope, string clientId, string customerCode, string audience)
        {
            // The factory takes audience then scope, the reverse of this method's parameter order.
            return EdiPostFrontManagerFactory.CreateCloudIdEdiPostFrontManager(environement, clientId, customerCode, audience, scope);
        }

        public IEdiPostFrontManager CreatePostFrontManagerAuthType(enAuthorisationType authType, enEnvironement environement, string scope, string clientId, string customerCode, string audience)
        {
            return EdiPostFrontManagerFactory.CreateEdiPostFrontManager(authType, environement, clientId, customerCode,audience, scope);
        }
    }
}
