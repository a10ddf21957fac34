using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ExcelHost;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FILEminimizerExcelAddIn.Tests
{
  // Each test registers the add-in and points fmpath.cfg at a program folder of its own; it puts the
  // machine's fmpath.cfg and registration back after.
  public class AddinTests : IDisposable
  {
    const string Config = "/usr/share/FILEminimizer/fmpath.cfg";
    const string AddinKey = @"Software\Microsoft\Office\Excel\Addins\FILEminimizerExcelAdd-In.AddinModule";
    static readonly string Dll = typeof(AddinModule).Assembly.Location;
    /// <summary>
    /// Field initializers run before the constructor registers the add-in, so this captures the
    /// registration as it stood before the test.
    /// </summary>
    readonly bool registeredBefore = Registry.LocalMachine.OpenSubKey(AddinKey) != null;
    readonly string savedConfig = File.Exists(Config) ? File.ReadAllText(Config) : null;
    /// <summary>
    /// The trailing slash lets later paths be built by plain concatenation, as in program +
    /// "book.xlsx".
    /// </summary>
    readonly string program = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
    readonly string workbook;

    public AddinTests()
    {
      Directory.CreateDirectory(program);
      Directory.CreateDirectory(Path.GetDirectoryName(Config));
      File.WriteAllText(Config, program + "\n");
      workbook = program + "book.xlsx";
      File.WriteAllText(workbook, "cells");
      ExcelApplication.Regasm(Dll, true);
    }

    public void Dispose()
    {
      if (savedConfig == null) File.Delete(Config); else File.WriteAllText(Config, savedConfig);
      Directory.Delete(program, true);
      // Passing registeredBefore re-registers when the key existed before, so the key stays, and
      // unregisters when it did not.
      ExcelApplication.Regasm(Dll, registeredBefore);
    }

    string Show()
    {
      ExcelApplication excel = new ExcelApplication(workbook);
      return ExcelApplication.Show(excel.LoadAddin(Dll));
    }

    Workbook Click(string start, string path)
    {
      ExcelApplication excel = new ExcelApplication(path);
      // The reference is kept before the click because Close clears the host's ActiveWorkbook,
      // while IsOpen can still be read on this object.
      Workbook opened = (Workbook)excel.ActiveWorkbook;
      ExcelApplication.Click(excel.LoadAddin(Dll), start);
      return opened;
    }

    void InstallOptimizer()
    {
      string bin = Path.GetDirectoryName(Dll);
      // Copies the optimizer that the build places in an optimizer folder beside the test dll.
      File.Copy(Path.Combine(bin, "optimizer", "FILEminimizer.exe"), program + "FILEminimizer.exe");
    }

    [Fact]
    public void HostShowsRibbonAndMenuWithCaptionsFromResources()
    {
      Assert.Equal("Ribbon: Optimizer > Optimize > Optimize Workbook [mainicon.ico]\n"
        + "Menu: Worksheet Menu Bar > Optimizer > Optimize Workbook\n", Show());
    }

    [Fact]
    public void FmsuiteCfgInProgramFolderSelectsSuiteIcon()
    {
      // The file is empty, so only its presence can change the icon.
      File.WriteAllText(program + "fmsuite.cfg", "");
      Assert.Contains("[fmsuite-app-icon.ico]", Show());
    }

    [Theory]
    [InlineData("ribbon")]
    [InlineData("menu")]
    public void ClickSendsTheSavedWorkbooksPathToTheOptimizerAndClosesIt(string start)
    {
      InstallOptimizer();
      Workbook sent = Click(start, workbook);
      Assert.True(sent.Saved);
      Assert.False(sent.IsOpen);
      // The expected file named received holds the full path in the system's default encoding,
      // with no newline.
      Assert.Equal(Encoding.Default.GetBytes(sent.FullName), File.ReadAllBytes(program + "received"));
    }

    [Fact]
    public void EncodingTxtNamesTheCodePageOfThePathSent()
    {
      InstallOptimizer();
      // In code page 1252, ü is the single byte 0xFC, while UTF-8 gives two bytes, so the expected
      // bytes differ from a UTF-8 encoding of the path.
      File.WriteAllText(program + "encoding.txt", "windows-1252\n");
      string accented = program + "B\u00fccher.xlsx";
      File.WriteAllText(accented, "cells");
      Click("ribbon", accented);
      Assert.Equal(Encoding.GetEncoding(1252).GetBytes(accented), File.ReadAllBytes(program + "received"));
    }

    [Fact]
    public void WithoutTheOptimizerTheWorkbookIsSavedAndStaysOpenAndNothingSent()
    {
      Workbook clicked = Click("menu", workbook);
      Assert.True(clicked.Saved);
      Assert.True(clicked.IsOpen);
      Assert.False(File.Exists(program + "received"));
    }

    [Fact]
    public void AnOptimizerThatNeverOpensItsWindowDoesNotHangTheClick()
    {
      File.WriteAllText(program + "FILEminimizer.exe", "not a program");
      // Wait returns false if the click has not finished within 60 seconds, which fails the test.
      Assert.True(Task.Run(() => Click("ribbon", workbook)).Wait(TimeSpan.FromSeconds(60)));
      Assert.False(File.Exists(program + "received"));
    }

    [Fact]
    public void WithoutFmpathCfgTheClickIsNotHookedAndTheWorkbookStaysOpen()
    {
      InstallOptimizer();
      // Deleting the config after the constructor means the add-in loads without fmpath.cfg.
      // Dispose then deletes or restores it as usual.
      File.Delete(Config);
      Workbook clicked = Click("ribbon", workbook);
      Assert.False(clicked.Saved);
      Assert.True(clicked.IsOpen);
    }

    [Fact]
    public void RegisteringForAllUsersLetsTheHostLoadTheAddinAndUnregisteringRemovesIt()
    {
      Assert.Equal(3, Registry.LocalMachine.OpenSubKey(AddinKey).GetValue("LoadBehavior"));
      Assert.NotNull(new ExcelApplication(workbook).LoadAddin(Dll));
      // Unregistering here leaves Dispose to register again only if the key existed before the
      // test.
      ExcelApplication.Regasm(Dll, false);
      Assert.Null(Registry.LocalMachine.OpenSubKey(AddinKey));
      Assert.Null(new ExcelApplication(workbook).LoadAddin(Dll));
    }

    [Fact]
    public void TypedResourceClassReadsTheModuleResx()
    {
      Assert.Equal("Optimize Workbook", global::AddinModule.adxRibbonButton1_Caption);
      Assert.NotNull(global::AddinModule.imageList2_ImageStream);
    }
  }
}
