/*
 * Drives PDFGenerator directly. One test renders HTML that holds non-ASCII letters and reads the
 * text back with pdftotext to see that the letters survive. The other points ToolPath at a missing
 * program and expects the failure in ErrorString and PdfBytes, not as an exception.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Datamate.Mediware.PdfGenerator;
using Xunit;

public class PdfGeneratorTests
{
  [Fact]
  public void RendersHtmlWithNonAsciiTextToPdf()
  {
    PDFGenerator Generator = new PDFGenerator();
    Generator.SourceHtmlString = "<html><body><p>Patient: Zoë Müller</p><p>Net amount: 1,234.50</p></body></html>";

    // GeneratePdfDocument returns "" here and also when the tool is missing, so success is judged
    // by ErrorString and PdfBytes.
    Assert.Equal("", Generator.GeneratePdfDocument(false));
    Assert.Equal("", Generator.ErrorString);

    string PdfFile = Path.GetTempFileName();
    try
    {
      File.WriteAllBytes(PdfFile, Generator.PdfBytes);
      // The "-" argument sends the text to standard output, and the UTF-8 reading keeps ë and ü
      // intact for the comparison.
      ProcessStartInfo StartInfo = new ProcessStartInfo("pdftotext", "\"" + PdfFile + "\" -");
      StartInfo.UseShellExecute = false;
      StartInfo.RedirectStandardOutput = true;
      StartInfo.StandardOutputEncoding = Encoding.UTF8;

      using (Process Process = Process.Start(StartInfo))
      {
        string Text = Process.StandardOutput.ReadToEnd();
        Process.WaitForExit();
        Assert.Contains("Patient: Zoë Müller", Text);
        Assert.Contains("Net amount: 1,234.50", Text);
      }
    }
    finally
    {
      File.Delete(PdfFile);
    }
  }

  [Fact]
  public void MissingToolGivesErrorString()
  {
    PDFGenerator Generator = new PDFGenerator();
    Generator.SourceHtmlString = "<p>Zoë Müller</p>";
    Generator.ToolPath = "/nonexistent/wkhtmltopdf";

    Assert.Equal("", Generator.GeneratePdfDocument(true));
    Assert.Contains("/nonexistent/wkhtmltopdf", Generator.ErrorString);
    // No bytes are kept when the tool cannot run.
    Assert.Null(Generator.PdfBytes);
  }
}
