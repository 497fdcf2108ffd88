#pragma warning disable 1591

namespace Structure.Properties {
    /// <summary>
    ///   Recurso fortemente tipado para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Esta classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para acrescentar ou remover um associado, edite o arquivo .ResX e execute ResGen
    // novamente com a opção /str ou recrie o projeto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "13.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache usada por esta classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Structure.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de cadeia de caracteres de recursos que usam esta classe de recurso fortemente tipado.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap boundaryConditions {
            get {
                object obj = ResourceManager.GetObject("boundaryConditions", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SAmodel {
            get {
                object obj = ResourceManager.GetObject("SAmodel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap material {
            get {
                object obj = ResourceManager.GetObject("material", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rectSection {
            get {
                object obj = ResourceManager.GetObject("rectSection", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Isection {
            get {
                object obj = ResourceManager.GetObject("Isection", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LShapeSection {
            get {
                object obj = ResourceManager.GetObject("LShapeSection", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap circleSection {
            get {
                object obj = ResourceManager.GetObject("circleSection", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap rectHollowSection {
            get {
                object obj = ResourceManager.GetObject("rectHollowSection", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap frames {
            get {
                object obj = ResourceManager.GetObject("frames", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap shells {
            get {
                object obj = ResourceManager.GetObject("shells", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap nodalLoads {
            get {
                object obj = ResourceManager.GetObject("nodalLoads", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Localiza um recurso Bitmap do tipo System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap shellLoads {
            get {
                object obj = ResourceManager.GetObject("shellLoads", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
