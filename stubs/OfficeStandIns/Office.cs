// Stand-in for the Office type libraries (Microsoft.Office.Interop.Excel and office.dll), which can't be
// had here: only the members that the add-in calls. ExcelHost implements them.
namespace Microsoft.Office.Core
{
  public enum MsoAppLanguageID { msoLanguageIDUI = 2 }

  public interface LanguageSettings
  {
    int get_LanguageID(MsoAppLanguageID id);
  }
}

namespace Microsoft.Office.Interop.Excel
{
  public interface Workbook
  {
    string FullName { get; }
    void Save();
    void Close();
  }

  public interface _Application
  {
    Workbook ActiveWorkbook { get; }
    Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
  }
}
