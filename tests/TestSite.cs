/*
 * Builds a fresh SQLite file and points MEDIWARE_DB at it before site.sh starts the site, so the
 * site process inherits the variable. It then waits until the sign-in page answers. xUnit creates
 * one instance for the whole "Site" collection and calls Dispose after the last test, which stops
 * the site. Open and PdfText are the request helpers the tests share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Xunit;

// The hospital database made from the shipped schema and tests/TestData.sql, and the site started on it with
// the README's command; the tests of the database and of the site run one at a time on it.
public class TestSite : IDisposable
{
  public const int Port = 8091;
  /// <summary>
  /// Two folders up from the test assembly is taken as the repository root. Run uses it as the
  /// working directory, so the relative paths below resolve from there.
  /// </summary>
  public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(TestSite).Assembly.Location), "..", ".."));
  public static readonly string LogFile = Path.Combine(Root, "src/Output/Web/App_Data/Mediware.log");

  public TestSite()
  {
    string Database = Path.Combine(Path.GetTempPath(), "mediware-test-" + Guid.NewGuid().ToString("N") + ".db");
    // The schema is read before the test data, because the data needs its tables.
    Run("sqlite3", Database + " \".read src/Output/Web/App_Data/Mediware.sql\" \".read tests/TestData.sql\"");
    Environment.SetEnvironmentVariable("MEDIWARE_DB", Database);
    Run("bash", "site.sh start " + Port);

    // Polls up to 120 times at 500 ms, which waits about a minute.
    for (int Attempt = 0; Attempt < 120 && !IsUp(); Attempt++)
    {
      Thread.Sleep(500);
    }
  }

  private static bool IsUp()
  {
    try
    {
      return Open(null, "/SignIn.aspx").IsSuccessStatusCode;
    }
    catch (AggregateException)
    {
      return false;
    }
  }

  public void Dispose()
  {
    Run("bash", "site.sh stop " + Port);
  }

  public static string Run(string Program, string Arguments)
  {
    ProcessStartInfo StartInfo = new ProcessStartInfo(Program, Arguments) { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true };

    using (Process Process = Process.Start(StartInfo))
    {
      string Output = Process.StandardOutput.ReadToEnd();
      Process.WaitForExit();
      // A non-zero exit fails the calling test and names the command; only standard output is
      // returned.
      Assert.True(Process.ExitCode == 0, Program + " " + Arguments + " failed");
      return Output;
    }
  }

  // A browser session: signed in as UserCode through the sign-in page (none when null), then the URL opened.
  public static HttpResponseMessage Open(string UserCode, string Url)
  {
    // Each call gets its own cookie container, so every call is a new session, and the sign-in
    // cookie lives only within it.
    HttpClient Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:" + Port), Timeout = TimeSpan.FromMinutes(3) };

    if (UserCode == null)
    {
      return Client.GetAsync(Url).Result;
    }

    FormUrlEncodedContent Form = new FormUrlEncodedContent(new Dictionary<string, string> { { "UserCode", UserCode } });
    // The sign-in post carries ReturnUrl. The client follows the redirect with the new cookie, so
    // the response returned is that of Url itself.
    return Client.PostAsync("/SignIn.aspx?ReturnUrl=" + Uri.EscapeDataString(Url), Form).Result;
  }

  // The text of the PDF that the URL sends back.
  public static string PdfText(string UserCode, string Url)
  {
    HttpResponseMessage Response = Open(UserCode, Url);
    Assert.Equal("application/pdf", Response.Content.Headers.ContentType.MediaType);
    byte[] Pdf = Response.Content.ReadAsByteArrayAsync().Result;
    // A trailing %%EOF shows the PDF was sent whole before pdftotext reads it.
    Assert.EndsWith("%%EOF", Encoding.ASCII.GetString(Pdf).TrimEnd());
    string PdfFile = Path.GetTempFileName();
    File.WriteAllBytes(PdfFile, Pdf);
    // -layout keeps each table row on one line, which the \s+ patterns in SiteTests depend on.
    return Run("pdftotext", "-layout " + PdfFile + " -");
  }
}

/// <summary>
/// Ties the "Site" collection name to the TestSite fixture, so every class in that collection
/// shares one instance.
/// </summary>
[CollectionDefinition("Site")]
public class SiteCollection : ICollectionFixture<TestSite>
{
}
