/*
 * Builds a fully qualified type name from a package path, an optional sub-package, a class prefix
 * and a short class name. It then creates an instance of that type through reflection, using a
 * constructor that matches the argument types. PackagePath and ClassPrefix are set by the
 * constructors or properties, and must be non-null before NewInstance runs, since it reads both
 * without checks. When no type or matching constructor is found, NewInstance returns null.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Reflection;

namespace Valdaza.Kernel.Core.Core
{
    // --------------------
    // ValdazaFactory
    // --------------------
    // Comment      : class for creating instance from the factory patch
    public class ValdazaFactory
    {
        //------------------------------------
        public ValdazaFactory(ValdazaFactory factory)
        {
            // Copies only the two settings of the given factory, which must not be null.
            this.ClassPrefix = factory.ClassPrefix;
            this.PackagePath = factory.PackagePath;
        }
        //------------------------------------
        public ValdazaFactory(String packagePath, String classPrefix)
        {
            this.ClassPrefix = classPrefix;
            this.PackagePath = packagePath;
        }
        //------------------------------------
        public ValdazaFactory()
        {
            this.ClassPrefix = null;
            this.PackagePath = null;
        }

        //---------------------------------
        public override string ToString()
        {
            System.Text.StringBuilder st = new System.Text.StringBuilder();
            st.Append("packagePath         : " + this.PackagePath + "\n");
            st.Append("classPrefix         : " + this.ClassPrefix + "\n");
            return st.ToString();
        }

        //------------------------------------
        public string PackagePath { get; set; }
        public string ClassPrefix { get; set; }

        //------------------------------------
        public Object NewInstance(String className)
        {
            return NewInstance(className, null, null);
        }

        //------------------------------------
        public Object NewInstance(String className, Object[] args)
        {
            return NewInstance(className, null, args);
        }

        //------------------------------------
        public Object NewInstance(String className, String subPackage, Object[] args)
        {
            Object o = null;
            string cn = null;

            // In the LayoutV2 package, the short names row, cell and table are renamed to
            // layoutRow, layoutCell and layoutTable before the prefix rules run.
            if (this.PackagePath.Equals("Valdaza.Kernel.Core.LayoutV2"))
            {
                if (className.Equals("row"))
                {
                    className = "layoutRow";
                }
                else if (className.Equals("cell"))
                {
                    className = "layoutCell";
                }
                else if (className.Equals("table"))
                {
                    className = "layoutTable";
                }
            }

            // A className that already starts with the prefix has it removed, so the prefix is not
            // doubled when it is added back below.
            if (className.IndexOf(this.ClassPrefix) == 0)
            {
                className = UbiString.SubString(className, ClassPrefix.Length);
            }

            // A prefix ending in - or _ is joined to className unchanged; any other prefix is
            // followed by className with its first letter upper-cased. Example: path A.B, prefix
            // Val and className button give A.B.ValButton, and with sub-package x they give
            // A.B.x.ValButton.
            if (ClassPrefix.EndsWith("-") || ClassPrefix.EndsWith("_"))
            {
                if (subPackage != null)
                {
                    cn = PackagePath + "." + subPackage + "." + ClassPrefix + className;
                }
                else
                {
                    cn = PackagePath + "." + ClassPrefix + className;
                }
            }
            else
            {
                if (subPackage != null)
                {
                    cn = PackagePath + "." + subPackage + "." + ClassPrefix
                        + UbiString.SubString(className, 0, 1).ToUpper() + UbiString.SubString(className, 1);
                }
                else
                {
                    cn = PackagePath + "." + ClassPrefix
                        + UbiString.SubString(className, 0, 1).ToUpper() + UbiString.SubString(className, 1);
                }
            }

            Type t = UbiReflect.LookupType(cn);

            if (t != null)
            {
                System.Type[] tArr = null;

                if (args != null)
                {
                    tArr = new System.Type[args.Length];

                    // Each argument's runtime type is used to pick the constructor, so every
                    // argument must be non-null and the constructor is matched to the arguments'
                    // actual types.
                    for (int i = 0; i < args.Length; i++)
                    {
                        tArr[i] = args[i].GetType();
                    }
                }
                else // with no argument
                {
                    // With no arguments, the parameterless constructor is sought.
                    args = UbiArray.Empty;
                    tArr = UbiReflect.EmptyTypeArray;
                }
                System.Reflection.ConstructorInfo c = UbiReflect.LookupConstructor(t, tArr);

                if (c != null)
                {
                    o = UbiReflect.Instantiate(c, args);
                }
            }
            return o;
        }
    }
} // Valdaza.Kernel.Core.Core
