using System;
using System.IO;
using ExcelHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FILEminimizerExcelAddIn.Tests
{
  // Each test points fmpath.cfg at a program folder of its own and puts the machine's file back after.
  public class AddinTests : IDisposable
  {
    const string Config = "/usr/share/FILEminimizer/fmpath.cfg";
    readonly string savedConfig = File.Exists(Config) ? File.ReadAllText(Config) : null;
    readonly string program = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
    readonly string workbook;

    public AddinTests()
    {
      Directory.CreateDirectory(program);
      Directory.CreateDirectory(Path.GetDirectoryName(Config));
      File.WriteAllText(Config, program + "\n");
      workbook = program + "book.xlsx";
      File.WriteAllText(workbook, "cells");
    }

    public void Dispose()
    {
      if (savedConfig == null) File.Delete(Config); else File.WriteAllText(Config, savedConfig);
      Directory.Delete(program, true);
    }

    string Show()
    {
      ExcelApplication excel = new ExcelApplication(workbook);
      return ExcelApplication.Show(excel.LoadAddin(typeof(AddinModule).Assembly.Location));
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
      File.WriteAllText(program + "fmsuite.cfg", "");
      Assert.Contains("[fmsuite-app-icon.ico]", Show());
    }

    [Fact]
    public void TypedResourceClassReadsTheModuleResx()
    {
      Assert.Equal("Optimize Workbook", global::AddinModule.adxRibbonButton1_Caption);
      Assert.NotNull(global::AddinModule.imageList2_ImageStream);
    }
  }
}
