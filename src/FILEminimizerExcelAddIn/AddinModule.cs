/*
 * Adds a button to Excel's ribbon and to a classic menu bar that hands the active workbook to an
 * external FILEminimizer program. The constructor reads the program's folder from a config file
 * under the common application data folder and picks the button icon by whether a suite marker
 * file exists in that folder. A click from either control saves the workbook, launches the
 * program, waits for its receiving window, closes the workbook and sends the file's full path to
 * that window in a WM_COPYDATA message. Exceptions during setup or a click are swallowed, so
 * failures show nothing to the user.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Office=Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Threading;
using System.Globalization;
using AddinExpress.MSO;
 
namespace FILEminimizerExcelAddIn
{
#region Add-in Express automatic code 
 
// Add-in Express Add-in Module
[ProgId("FILEminimizerExcelAdd-In.AddinModule")]
[Guid("43E6D8E3-0A24-4B4A-B3B9-C41BB5E433CA")]
public class AddinModule : AddinExpress.MSO.ADXAddinModule
{
  /// <summary>
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.IContainer components = null;
  private System.Windows.Forms.ImageList imageList2;
  private AddinExpress.MSO.ADXCommandBar adxCommandBar1;
  private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarPopup1;
  private AddinExpress.MSO.ADXCommandBarButton adxCommandBarButton1;
  private AddinExpress.MSO.ADXRibbonTab adxRibbonTab1;
  private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
  private AddinExpress.MSO.ADXRibbonButton adxRibbonButton1;
  private System.Windows.Forms.ImageList imageList1;
  #region Add-in Express automatic code

  // Required by Add-in Express - do not modify
  // the methods within this region


  public override System.ComponentModel.IContainer GetContainer()
  {
    // Creates the container only on first request; InitializeComponent already assigns one, so
    // later calls return that instance.
    if (components == null)
      components = new System.ComponentModel.Container();
    return components;
  }

  [ComRegisterFunction()]
  public static void AddinRegister(System.Type t)
  {
    ADXAddinModule.ADXRegister(t);
  }

  [ComUnregisterFunction()]
  public static void AddinUnregister(System.Type t)
  {
    ADXAddinModule.ADXUnregister(t);
  }

  public override void UninstallControls()
  {
    base.UninstallControls();
  }
  #endregion

  //constructor
  public AddinModule() 
  {
      // If any step throws, such as a missing fmpath.cfg, the steps after it are skipped, so the
      // click handlers may never be attached.
      try
      {
          Application.EnableVisualStyles();
          InitializeComponent();
          AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\FILEminimizer\";
          // ProgramPath is joined directly to file names, so fmpath.cfg must hold a folder path
          // ending in a backslash; Trim drops a trailing newline.
          ProgramPath = File.ReadAllText(AppDataPath + @"fmpath.cfg").Trim();
          adxRibbonButton1.ImageList = File.Exists(ProgramPath + "fmsuite.cfg") ? imageList1 : imageList2;
          adxRibbonButton1.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.OnClick);
          this.adxCommandBarButton1.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.OnCommandBarClick);
      }
      catch
      { }
  }
  /// <summary>
  /// WM_COPYDATA passes a block of bytes to a window in another process; the system copies the
  /// bytes for the receiver during SendMessage.
  /// </summary>
  public const int WM_COPYDATA = 0x4A;// 定义相关常量
  /// <summary>
  /// Sequential layout matches the native structure so it can be passed by reference to
  /// SendMessage.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct COPYDATASTRUCT
  {
    // 定义结构类型
    public IntPtr dwData;
    public int cbData;
    public IntPtr lpData;
  }
  [DllImport("user32.dll", EntryPoint = "SendMessage")]
  public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, ref COPYDATASTRUCT lParam);
  [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true, CharSet = CharSet.Ansi)]
  public static extern IntPtr FindWindow(
    string strClassName,   // 窗口类名
    string strWindowName  // 窗口标题名
   );
  [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
  private extern static IntPtr ShellExecute(
    IntPtr hwnd,
    string lpOperation,
    string lpFile,
    string lpParameters,
    string lpDirectory,
    ShowCommands nShowCmd
    );

  //设置文件的显示状态（是否最大化显示等参数）
  public enum ShowCommands : int
  {
    SW_HIDE = 0,
    SW_SHOWNORMAL = 1,
    SW_NORMAL = 1,
    SW_SHOWMINIMIZED = 2,
    SW_SHOWMAXIMIZED = 3,
    SW_MAXIMIZE = 3,
    SW_SHOWNOACTIVATE = 4,
    SW_SHOW = 5,
    SW_MINIMIZE = 6,
    SW_SHOWMINNOACTIVE = 7,
    SW_SHOWNA = 8,
    SW_RESTORE = 9,
    SW_SHOWDEFAULT = 10,
    SW_FORCEMINIMIZE = 11,
    SW_MAX = 11
  }
  String AppDataPath;
  String ProgramPath;
  private void OnCommandBarClick(object sender)
  {
      // The menu-bar click reuses the ribbon handler, which ignores its arguments.
      OnClick(sender, null, true);
  }

  private void OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
  {
    try
    {
      // Excel reports its UI language as a numeric language ID, for example 1033, which maps to
      // the en-US culture.
      Thread.CurrentThread.CurrentCulture = new CultureInfo(ExcelApp.LanguageSettings.get_LanguageID(Office.MsoAppLanguageID.msoLanguageIDUI));
      // Saving first makes the file on disk match the open workbook before it is closed.
      ExcelApp.ActiveWorkbook.Save();
      String fullName = ExcelApp.ActiveWorkbook.FullName;
      // Once the external program is up, the workbook is closed before the path is handed over,
      // presumably so the external program can open the file.
      if (StartFILEminimizer())
      {
        ExcelApp.ActiveWorkbook.Close();
        SendFileList(fullName);
      }
    }
    catch
    {
    }
  }

  static int SendData(COPYDATASTRUCT cpd)
  {
    // Returns -1 when no window with this title exists; otherwise it returns the receiver's reply,
    // after SendMessage blocks until the receiver has handled the message.
    IntPtr destPtr = FindWindow(null, "TDGPPTCopyDataForm");
    if (destPtr.Equals(IntPtr.Zero))
      return -1;

    // 发送WM_COPYDATA消息 
    return SendMessage(destPtr, AddinModule.WM_COPYDATA, 0, ref cpd);
  }

  private byte[] StrToByteArray(string str)
  {
    // An encoding.txt in the program folder names the encoding used for the path, such as utf-8;
    // otherwise the system default encoding applies. No terminating zero byte is added.
    if( File.Exists(ProgramPath+"encoding.txt") ){
      String encodeName = File.ReadAllText(ProgramPath+"encoding.txt");
      Encoding encoding = Encoding.GetEncoding(encodeName.Trim());
      return encoding.GetBytes(str);
    }
    return Encoding.Default.GetBytes(str);
  }

  public int SendFileList(String DataString)
  {
    byte[] arr = StrToByteArray(DataString);
    int length = arr.Length;
    // With a single-byte encoding, a path like C:\a.xlsx gives 9 bytes, so cbData is 9. The buffer
    // is freed right after sending, since SendMessage returns only once the receiver is done.
    IntPtr buffer = Marshal.AllocCoTaskMem(length);
    Marshal.Copy(arr, 0, buffer, length);
    COPYDATASTRUCT cpData = new COPYDATASTRUCT();
    cpData.cbData = length;
    cpData.dwData = IntPtr.Zero;
    cpData.lpData = buffer;
    // The result of SendData is ignored, and this method returns 0 in every case.
    SendData(cpData);
    Marshal.FreeCoTaskMem(buffer);
    return 0;
  }

  public bool StartFILEminimizer()
  {
    String exeName = ProgramPath + @"FILEminimizer.exe";
    if (!File.Exists(exeName))
      return false;

    // ShellExecute returns without waiting, so the loop below polls every 200 ms until the
    // receiving window exists. If that window hasn't appeared after 30 s, it gives up.
    ShellExecute(IntPtr.Zero, "open", exeName, "/SHELL", null, ShowCommands.SW_SHOWDEFAULT);
    // The first window check happens after one 200 ms sleep, even when the window already exists;
    // finding it on check n leaves polls at n−1, below 150.
    int polls = 0;
    do
      Thread.Sleep(200);
    while (FindWindow(null, "TDGPPTCopyDataForm") == IntPtr.Zero && ++polls < 150);

    return polls < 150;
  }
#endregion
 
  /// <summary>
  /// Required by the Visual Studio.NET Add-in Designer support
  /// </summary>
  private void InitializeComponent()
  {
    this.components = new System.ComponentModel.Container();
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
    this.adxRibbonTab1 = new AddinExpress.MSO.ADXRibbonTab(this.components);
    this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
    this.adxRibbonButton1 = new AddinExpress.MSO.ADXRibbonButton(this.components);
    this.imageList1 = new System.Windows.Forms.ImageList(this.components);
    this.adxCommandBar1 = new AddinExpress.MSO.ADXCommandBar(this.components);
    this.adxCommandBarPopup1 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
    this.adxCommandBarButton1 = new AddinExpress.MSO.ADXCommandBarButton(this.components);
    this.imageList2 = new System.Windows.Forms.ImageList(this.components);
    // 
    // adxRibbonTab1
    // 
    resources.ApplyResources(this.adxRibbonTab1, "adxRibbonTab1");
    this.adxRibbonTab1.Controls.Add(this.adxRibbonGroup1);
    this.adxRibbonTab1.Id = "adxRibbonTab_bf5f6727631c4e2b8353eac2d6f4daff";
    this.adxRibbonTab1.Ribbons = AddinExpress.MSO.ADXRibbons.adxRibbonExcelWorkbook;
    // 
    // adxRibbonGroup1
    // 
    resources.ApplyResources(this.adxRibbonGroup1, "adxRibbonGroup1");
    this.adxRibbonGroup1.Controls.Add(this.adxRibbonButton1);
    this.adxRibbonGroup1.Id = "adxRibbonGroup_1ea839720cf842e4a2039f8df373469d";
    this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
    this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.adxRibbonExcelWorkbook;
    // 
    // adxRibbonButton1
    // 
    resources.ApplyResources(this.adxRibbonButton1, "adxRibbonButton1");
    this.adxRibbonButton1.Id = "adxRibbonButton_7b3070fb5fe149af80f821579e543150";
    this.adxRibbonButton1.Image = 0;
    this.adxRibbonButton1.ImageList = this.imageList1;
    this.adxRibbonButton1.ImageTransparentColor = System.Drawing.Color.White;
    this.adxRibbonButton1.Ribbons = AddinExpress.MSO.ADXRibbons.adxRibbonExcelWorkbook;
    this.adxRibbonButton1.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
    // 
    // imageList1
    // 
    this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
    this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
    this.imageList1.Images.SetKeyName(0, "fmsuite-app-icon.ico");
    // 
    // adxCommandBar1
    // 
    resources.ApplyResources(this.adxCommandBar1, "adxCommandBar1");
    this.adxCommandBar1.CommandBarTag = "f7f263ed-decf-497a-ad5c-eebfd8d29ff5";
    this.adxCommandBar1.Controls.Add(this.adxCommandBarPopup1);
    this.adxCommandBar1.Left = 152;
    this.adxCommandBar1.Position = AddinExpress.MSO.ADXMsoBarPosition.msoBarMenuBar;
    this.adxCommandBar1.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
    this.adxCommandBar1.Top = 56;
    this.adxCommandBar1.UpdateCounter = 12;
    // 
    // adxCommandBarPopup1
    // 
    this.adxCommandBarPopup1.AfterID = 748;
    resources.ApplyResources(this.adxCommandBarPopup1, "adxCommandBarPopup1");
    this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarButton1);
    this.adxCommandBarPopup1.ControlTag = "ead4092f-f06a-41e1-aad6-84e43a6779a5";
    this.adxCommandBarPopup1.OlItemTypeAction = AddinExpress.MSO.ADXOLItemTypeAction.olActionContinue;
    this.adxCommandBarPopup1.UpdateCounter = 3;
    // 
    // adxCommandBarButton1
    // 
    resources.ApplyResources(this.adxCommandBarButton1, "adxCommandBarButton1");
    this.adxCommandBarButton1.ControlTag = "11b3d5c7-24d4-411a-b7e7-f2e3acf59f66";
    this.adxCommandBarButton1.ImageTransparentColor = System.Drawing.Color.Transparent;
    this.adxCommandBarButton1.UpdateCounter = 5;
    // 
    // imageList2
    // 
    this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
    this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
    this.imageList2.Images.SetKeyName(0, "mainicon.ico");
    // 
    // AddinModule
    // 
    resources.ApplyResources(this, "$this");
    this.DisplayAlerts = false;
    this.RegisterForAllUsers = true;
    this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;

    }
    public static AddinModule CurrentInstance
    {
        get
        {
            // The as cast yields null when the running module is not this class.
            return AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule;
        }
    }
    public Excel._Application ExcelApp
    {
        get
        {
            // Null when the host is not Excel; OnClick would then throw, and its catch swallows
            // the error.
            return this.HostApplication as Excel._Application;
        }
    }

}
}
