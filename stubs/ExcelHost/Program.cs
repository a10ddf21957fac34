// Stand-in for Excel, the add-in's host: not Excel itself. It opens one workbook file, loads the add-in
// module from its dll as Add-in Express would, and prints the ribbon and the menu that Excel would show.
// Usage: mono ExcelHost.exe <add-in dll> <workbook file> [ribbon|menu]; ribbon or menu clicks that start.
// It loads only add-ins registered for Excel. regasm's part: mono ExcelHost.exe /register|/unregister <dll>
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using AddinExpress.MSO;
using Microsoft.Win32;
using Office = Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
  public class Workbook : Excel.Workbook
  {
    readonly ExcelApplication app;
    readonly byte[] content;

    public Workbook(ExcelApplication app, string path)
    {
      this.app = app;
      FullName = Path.GetFullPath(path);
      content = File.ReadAllBytes(FullName);
    }

    public string FullName { get; }
    public bool Saved { get; private set; }
    public bool IsOpen { get { return app.ActiveWorkbook == this; } }
    public void Save() { File.WriteAllBytes(FullName, content); Saved = true; }
    public void Close() { app.ActiveWorkbook = null; }
  }

  public class ExcelApplication : Excel._Application, Office.LanguageSettings
  {
    public Excel.Workbook ActiveWorkbook { get; set; }
    public Office.LanguageSettings LanguageSettings { get { return this; } }
    public int get_LanguageID(Office.MsoAppLanguageID id) { return CultureInfo.CurrentUICulture.LCID; }

    public ExcelApplication(string workbookPath) { ActiveWorkbook = new Workbook(this, workbookPath); }

    public ADXAddinModule LoadAddin(string dll)
    {
      foreach (Type t in Assembly.LoadFrom(dll).GetExportedTypes())
        if (t.IsSubclassOf(typeof(ADXAddinModule)) && (AddinKey(t)?.GetValue("LoadBehavior") as int?) == 3)
        {
          ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(t);
          module.HostApplication = this;
          return module;
        }
      return null;
    }

    // The key that Excel reads for a COM add-in, per user or for all users; null when there is none.
    static RegistryKey AddinKey(Type t)
    {
      string name = @"Software\Microsoft\Office\Excel\Addins\" + Marshal.GenerateProgIdForType(t);
      return Registry.CurrentUser.OpenSubKey(name) ?? Registry.LocalMachine.OpenSubKey(name);
    }

    // What regasm does: calls each type's [ComRegisterFunction] or [ComUnregisterFunction] with that type.
    public static void Regasm(string dll, bool register)
    {
      Type function = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
      foreach (Type t in Assembly.LoadFrom(dll).GetExportedTypes())
        foreach (MethodInfo method in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
          if (method.IsDefined(function, false))
          {
            string removed = AddinKey(t)?.Name;
            method.Invoke(null, new object[] { t });
            Console.WriteLine(register ? "Written: " + AddinKey(t)?.Name : "Removed: " + removed);
          }
    }

    public static string Show(ADXAddinModule module)
    {
      StringBuilder text = new StringBuilder();
      foreach (object c in module.GetContainer().Components)
      {
        if (c is ADXRibbonTab tab)
          foreach (ADXRibbonControl group in tab.Controls)
            foreach (ADXRibbonButton button in group.Controls)
              text.AppendLine("Ribbon: " + tab.Caption + " > " + group.Caption + " > " + button.Caption
                + " [" + button.ImageList.Images.Keys[button.Image] + "]");
        if (c is ADXCommandBar bar)
          foreach (ADXCommandBarControl popup in bar.Controls)
            foreach (ADXCommandBarControl item in popup.Controls)
              text.AppendLine("Menu: " + bar.CommandBarName + " > " + popup.Caption + " > " + item.Caption);
      }
      return text.ToString();
    }

    public static void Click(ADXAddinModule module, string start)
    {
      foreach (object c in module.GetContainer().Components)
      {
        if (start == "ribbon" && c is ADXRibbonButton button)
          button.RaiseOnClick(false);
        if (start == "menu" && c is ADXCommandBarButton item)
          item.RaiseClick();
      }
    }

    static void Main(string[] args)
    {
      if (args[0] == "/register" || args[0] == "/unregister")
      {
        Regasm(args[1], args[0] == "/register");
        return;
      }
      ExcelApplication excel = new ExcelApplication(args[1]);
      Workbook workbook = (Workbook)excel.ActiveWorkbook;
      ADXAddinModule module = excel.LoadAddin(args[0]);
      Console.Write(module == null ? "No add-in loaded.\n" : Show(module));
      if (module == null || args.Length < 3)
        return;
      Click(module, args[2]);
      Console.WriteLine("\nWorkbook saved: " + workbook.Saved + "; still open: " + workbook.IsOpen);
    }
  }
}
