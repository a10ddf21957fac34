// Stand-in for Add-in Express (commercial, not served here): the add-in module and the ribbon and
// command bar controls, with only the members that AddinModule.cs uses. The controls only hold what the
// module sets; ExcelHost reads them to show what Excel would. Registration writes the key that Excel
// reads for a COM add-in (Mono keeps the registry in files).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
  /// <summary>
  /// Each enum holds only the one member the add-in uses. The library's enums also list the other
  /// Office hosts, ribbons and bar positions.
  /// </summary>
  public enum ADXOfficeHostApp { ohaExcel }
  public enum ADXRibbons { adxRibbonExcelWorkbook }
  public enum ADXRibbonXControlSize { RibbonControlSizeLarge }
  public enum ADXMsoBarPosition { msoBarMenuBar }
  public enum ADXOLItemTypeAction { olActionContinue }

  public interface IRibbonControl { }
  public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
  public delegate void ADXClick_EventHandler(object sender);

  public class ADXAddinModule : Component
  {
    public ADXAddinModule() { CurrentInstance = this; }
    public static ADXAddinModule CurrentInstance { get; private set; }
    public object HostApplication { get; set; }
    public bool DisplayAlerts { get; set; }
    public bool RegisterForAllUsers { get; set; }
    public ADXOfficeHostApp SupportedApps { get; set; }
    public virtual IContainer GetContainer() { return null; }
    public virtual void UninstallControls() { }

    public static void ADXRegister(Type t)
    {
      ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(t);
      using (RegistryKey key = module.RegistryRoot().CreateSubKey(module.AddinKeyName()))
      {
        key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
        key.SetValue("FriendlyName", t.Assembly.GetName().Name);
      }
    }

    public static void ADXUnregister(Type t)
    {
      ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(t);
      module.RegistryRoot().DeleteSubKey(module.AddinKeyName(), false);
      module.UninstallControls();
    }

    RegistryKey RegistryRoot() { return RegisterForAllUsers ? Registry.LocalMachine : Registry.CurrentUser; }

    // ohaExcel: Software\Microsoft\Office\Excel\Addins\<ProgId>
    string AddinKeyName()
    {
      return @"Software\Microsoft\Office\" + SupportedApps.ToString().Substring(3) + @"\Addins\"
        + Marshal.GenerateProgIdForType(GetType());
    }
  }

  public class ADXRibbonControl : Component
  {
    public ADXRibbonControl(IContainer container) { container.Add(this); }
    public string Caption { get; set; }
    public string Id { get; set; }
    public ADXRibbons Ribbons { get; set; }
    public Color ImageTransparentColor { get; set; }
    public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
  }

  public class ADXRibbonTab : ADXRibbonControl { public ADXRibbonTab(IContainer c) : base(c) { } }
  public class ADXRibbonGroup : ADXRibbonControl { public ADXRibbonGroup(IContainer c) : base(c) { } }

  public class ADXRibbonButton : ADXRibbonControl, IRibbonControl
  {
    public ADXRibbonButton(IContainer c) : base(c) { }
    public int Image { get; set; }
    public ImageList ImageList { get; set; }
    public ADXRibbonXControlSize Size { get; set; }
    public event ADXRibbonOnAction_EventHandler OnClick;
    // What Excel's ribbon callback does when the button is clicked.
    public void RaiseOnClick(bool pressed) { OnClick?.Invoke(this, this, pressed); }
  }

  public class ADXCommandBarControl : Component
  {
    public ADXCommandBarControl(IContainer container) { container.Add(this); }
    public string Caption { get; set; }
    public string ControlTag { get; set; }
    public int UpdateCounter { get; set; }
    public Color ImageTransparentColor { get; set; }
    public List<ADXCommandBarControl> Controls { get; } = new List<ADXCommandBarControl>();
  }

  public class ADXCommandBar : ADXCommandBarControl
  {
    public ADXCommandBar(IContainer c) : base(c) { }
    public string CommandBarName { get; set; }
    public string CommandBarTag { get; set; }
    public int Left { get; set; }
    public int Top { get; set; }
    public ADXMsoBarPosition Position { get; set; }
    public ADXOfficeHostApp SupportedApps { get; set; }
  }

  public class ADXCommandBarPopup : ADXCommandBarControl
  {
    public ADXCommandBarPopup(IContainer c) : base(c) { }
    public int AfterID { get; set; }
    public ADXOLItemTypeAction OlItemTypeAction { get; set; }
  }

  public class ADXCommandBarButton : ADXCommandBarControl
  {
    public ADXCommandBarButton(IContainer c) : base(c) { }
    public event ADXClick_EventHandler Click;
    // What Excel's command bar does when the menu item is clicked.
    public void RaiseClick() { Click?.Invoke(this); }
  }
}
