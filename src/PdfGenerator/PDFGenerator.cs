using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web;

namespace Datamate.Mediware.PdfGenerator
{
  // Renders an HTML string to PDF with wkhtmltopdf (the appSetting "WkhtmltopdfPath", default "wkhtmltopdf"):
  // the HTML goes in on stdin as UTF-8 and the PDF comes back on stdout.
  public class PDFGenerator
  {
    public string SourceHtmlString { get; set; } = "";

    public string ErrorString { get; private set; } = "";

    public bool DebugMode { get; set; }

    public string ToolPath { get; set; } = ConfigurationManager.AppSettings["WkhtmltopdfPath"] ?? "wkhtmltopdf";

    // The last PDF rendered; null when rendering failed.
    public byte[] PdfBytes { get; private set; }

    // Renders SourceHtmlString; when WriteToResponse is true and there is an HTTP context, the PDF is written to
    // its response. Returns "", so the page's Response.Write() of the result adds nothing; failures go to ErrorString.
    public string GeneratePdfDocument(bool WriteToResponse)
    {
      ErrorString = "";
      PdfBytes = null;

      try
      {
        PdfBytes = Render(SourceHtmlString ?? "");
      }
      catch (Exception Ex)
      {
        ErrorString = "PDF generation with " + ToolPath + " failed: " + Ex.Message;
        return "";
      }

      if (WriteToResponse && HttpContext.Current != null)
      {
        HttpContext.Current.Response.BinaryWrite(PdfBytes);
      }

      return "";
    }

    private byte[] Render(string Html)
    {
      ProcessStartInfo StartInfo = new ProcessStartInfo(ToolPath, "-q --encoding utf-8 - -");
      StartInfo.UseShellExecute = false;
      StartInfo.RedirectStandardInput = true;
      StartInfo.RedirectStandardOutput = true;
      StartInfo.RedirectStandardError = true;
      StringBuilder ErrorOutput = new StringBuilder();

      using (Process Process = Process.Start(StartInfo))
      using (MemoryStream Pdf = new MemoryStream())
      {
        Process.ErrorDataReceived += (Sender, Args) => { if (Args.Data != null) lock (ErrorOutput) ErrorOutput.AppendLine(Args.Data); };
        Process.BeginErrorReadLine();

        byte[] HtmlBytes = new UTF8Encoding(false).GetBytes(Html);
        try
        {
          Process.StandardInput.BaseStream.Write(HtmlBytes, 0, HtmlBytes.Length);
          Process.StandardInput.Close();
        }
        catch (IOException)
        {
          // The tool quit without reading its input: its exit code and stderr below say why.
        }
        Process.StandardOutput.BaseStream.CopyTo(Pdf);
        Process.WaitForExit();

        if (Process.ExitCode != 0 || Pdf.Length == 0)
        {
          throw new InvalidOperationException(("exit code " + Process.ExitCode + (Pdf.Length == 0 ? ", no output; " : "; ") + ErrorOutput.ToString().Trim()).Trim(' ', ';'));
        }

        return Pdf.ToArray();
      }
    }
  }
}
