using System.Drawing;
using System.ComponentModel;
using AddinExpress.MSO;


[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
public class AddinModule {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal AddinModule() {
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FILEminimizerExcelAddIn.AddinModule", typeof(AddinModule).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }
    
    public static string adxCommandBar1_CommandBarName {
        get {
            return ResourceManager.GetString("adxCommandBar1.CommandBarName", resourceCulture);
        }
    }
    
    public static string adxCommandBar1_Name {
        get {
            return ResourceManager.GetString("adxCommandBar1.Name", resourceCulture);
        }
    }
    
    public static global::System.Drawing.Point adxCommandBar1_TrayLocation {
        get {
            object obj = ResourceManager.GetObject("adxCommandBar1.TrayLocation", resourceCulture);
            return ((global::System.Drawing.Point)(obj));
        }
    }
    
    public static string adxCommandBarButton1_Caption {
        get {
            return ResourceManager.GetString("adxCommandBarButton1.Caption", resourceCulture);
        }
    }
    
    public static string adxCommandBarPopup1_Caption {
        get {
            return ResourceManager.GetString("adxCommandBarPopup1.Caption", resourceCulture);
        }
    }
    
    public static string adxRibbonButton1_Caption {
        get {
            return ResourceManager.GetString("adxRibbonButton1.Caption", resourceCulture);
        }
    }
    
    public static string adxRibbonGroup1_Caption {
        get {
            return ResourceManager.GetString("adxRibbonGroup1.Caption", resourceCulture);
        }
    }
    
    public static string adxRibbonTab1_Caption {
        get {
            return ResourceManager.GetString("adxRibbonTab1.Caption", resourceCulture);
        }
    }
    
    public static global::System.Drawing.Point adxRibbonTab1_TrayLocation {
        get {
            object obj = ResourceManager.GetObject("adxRibbonTab1.TrayLocation", resourceCulture);
            return ((global::System.Drawing.Point)(obj));
        }
    }
    
    public static global::System.Windows.Forms.ImageListStreamer imageList1_ImageStream {
        get {
            object obj = ResourceManager.GetObject("imageList1.ImageStream", resourceCulture);
            return ((global::System.Windows.Forms.ImageListStreamer)(obj));
        }
    }
    
    public static global::System.Drawing.Point imageList1_TrayLocation {
        get {
            object obj = ResourceManager.GetObject("imageList1.TrayLocation", resourceCulture);
            return ((global::System.Drawing.Point)(obj));
        }
    }
    
    public static global::System.Windows.Forms.ImageListStreamer imageList2_ImageStream {
        get {
            object obj = ResourceManager.GetObject("imageList2.ImageStream", resourceCulture);
            return ((global::System.Windows.Forms.ImageListStreamer)(obj));
        }
    }
    
    public static global::System.Drawing.Point imageList2_TrayLocation {
        get {
            object obj = ResourceManager.GetObject("imageList2.TrayLocation", resourceCulture);
            return ((global::System.Drawing.Point)(obj));
        }
    }
}
