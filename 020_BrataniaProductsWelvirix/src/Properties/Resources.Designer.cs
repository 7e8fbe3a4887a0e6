namespace Bratania.Products.Welvirix.Properties
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Bratania.Products.Welvirix.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap AboutBackgroundImage
        {
            get
            {
                object obj = ResourceManager.GetObject("AboutBackgroundImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string CompanyName
        {
            get
            {
                return ResourceManager.GetString("CompanyName", resourceCulture);
            }
        }

        internal static string Copyright
        {
            get
            {
                return ResourceManager.GetString("Copyright", resourceCulture);
            }
        }

        internal static string FullApplicationName
        {
            get
            {
                return ResourceManager.GetString("FullApplicationName", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Ico_Assist_Config
        {
            get
            {
                object obj = ResourceManager.GetObject("Ico_Assist_Config", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap InfoWizard
        {
            get
            {
                object obj = ResourceManager.GetObject("InfoWizard", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string LabelCopyright
        {
            get
            {
                return ResourceManager.GetString("LabelCopyright", resourceCulture);
            }
        }

        internal static string NomEbcisImageFiller
        {
            get
            {
                return ResourceManager.GetString("NomEbcisImageFiller", resourceCulture);
            }
        }

        internal static string NomEbicsImageBandeau
        {
            get
            {
                return ResourceManager.GetString("NomEbicsImageBandeau", resourceCulture);
            }
        }

        internal static string NomEbicsImageLogo
        {
            get
            {
                return ResourceManager.GetString("NomEbicsImageLogo", resourceCulture);
            }
        }

        internal static System.Drawing.Icon Pilote
        {
            get
            {
                object obj = ResourceManager.GetObject("Pilote", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string ProductName
        {
            get
            {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap SageUpdateImage
        {
            get
            {
                object obj = ResourceManager.GetObject("SageUpdateImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SplashSage
        {
            get
            {
                object obj = ResourceManager.GetObject("SplashSage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ToasterBackground
        {
            get
            {
                object obj = ResourceManager.GetObject("ToasterBackground", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ToasterPanelBackground
        {
            get
            {
                object obj = ResourceManager.GetObject("ToasterPanelBackground", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap WizardSmallImage
        {
            get
            {
                object obj = ResourceManager.GetObject("WizardSmallImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
