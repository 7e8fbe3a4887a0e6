/*
 * Checks the fixed values that two capability classes report. The product class gives names, its
 * assembly version and a default folder for bank exchange, which must exist along with three
 * subfolders. The declaration class gives status texts, a portal address and form-encoded login
 * data.
 */
using System.IO;
using Bratania.Products.Welvirix;
using Bratania.Services.Declarations.Protocol;
using Xunit;

namespace Backend.Tests
{
    public class WelvirixTests
    {
        [Fact]
        public void ProductCapabilities_GiveNamesVersionAndDefaultBankFolders()
        {
            BrataniaWelvirixBankEbicsCapabilities capabilities = new BrataniaWelvirixBankEbicsCapabilities();

            Assert.Equal("Welvirix", capabilities.ProductName);
            Assert.Equal("Bratania", capabilities.CompanyName);
            Assert.Equal("Portail", capabilities.AuthorizationPortalName);
            // The version must match the service capabilities' assembly version rather than a
            // fixed string.
            Assert.Equal(typeof(BrataniaWelvirixServiceCapabilities).Assembly.GetName().Version.ToString(), capabilities.ProductInternalVersion);
            Assert.NotNull(capabilities.AboutDialogImage);
            // The test creates no folders, so the three subfolders must exist once this path has
            // been read.
            string folder = capabilities.DefaultBankServicePath;
            Assert.EndsWith("Communication", folder);
            foreach (string sub in new[] { "Recus", "Emis", "Traites" })
            {
                Assert.True(Directory.Exists(Path.Combine(folder, sub)), sub);
            }
        }

        [Fact]
        public void DeclarationCapabilities_GiveStatusTextsPortalUrlsAndPostData()
        {
            BrataniaWelvirixDeclarationCapabilities capabilities = new BrataniaWelvirixDeclarationCapabilities();

            Assert.Equal("Reçue par Welvirix", capabilities.GetStatusName(DeclarationBizlogStatusEnum.ReceivedBySBM));
            Assert.Equal("Rejetée par Portail", capabilities.GetStatusName(DeclarationBizlogStatusEnum.RejectedBySage));
            // A status without a message yields null rather than empty text.
            Assert.Null(capabilities.GetStatusMessage(DeclarationBizlogStatusEnum.SageSendError));
            Assert.StartsWith("https://", capabilities.AuthorizationPortalUrl);
            // The expected string shows form encoding: the space becomes + and the & in the
            // password becomes %26, so it cannot split the fields.
            Assert.Equal("CUSTOMERID=jean+dupont&PASSWORD=a%26b&COUNTRY=FRA&LANGUAGE=FRA&SERVICE=EDI&PAGE=index_TableauDeBord.asp",
                capabilities.GetAuthorizationPostData("jean dupont", "a&b"));
        }
    }
}
