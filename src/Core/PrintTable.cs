using System.Collections.Generic;

namespace Datamate.Mediware.CAS.Core
{
  // The tables that a print template defines, by the placeholder each fills, e.g. "[Item List]".
  public class PrintTableList
  {
    internal Dictionary<string, PrintTable> Tables = new Dictionary<string, PrintTable>();

    public PrintTable GetPrintTable(string name)
    {
      PrintTable Table;
      Tables.TryGetValue(name, out Table);
      return Table;
    }
  }

  // One table of a print template: its styles (put inside style='...') and its columns in the template's order.
  public class PrintTable
  {
    public string TableStyle { get; set; }
    public string HeaderRowStyle { get; set; }
    public string HeaderDefaultCellStyle { get; set; }
    public string ItemRowStyle { get; set; }
    public string ItemDefaultCellStyle { get; set; }
    public List<PrintField> Fields { get; } = new List<PrintField>();
  }

  public class PrintField
  {
    public string Id { get; set; }
    public string Title { get; set; }
    public bool Visible { get; set; }
    public string HeaderStyle { get; set; }
    public string ItemStyle { get; set; }
  }
}
