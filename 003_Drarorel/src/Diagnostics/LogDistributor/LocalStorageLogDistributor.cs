/*
 * Buffers client log messages in a concurrent queue and appends them from a worker loop as
 * plain-text entries to a log file. OnInit opens the file when a filename is configured and none
 * is open yet. ThreadHandler drains the queue in batches of up to 50 and flushes after each pass,
 * and OnClose closes the writer and clears both stream fields. Each entry has a time and type
 * line, then HEADER, MESSAGE and TRACE lines keyed with the "##" separator, then a blank line.
 */
using Drarorel.Collections;
using Drarorel.Diagnostics.Configuration;
using Drarorel.Runtime;
using Drarorel.Threading;
using Drarorel.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;


namespace Drarorel.Diagnostics.LogDistributor
{
  internal class LocalStorageLogDistributor : LogDistributorT<ClientLogMessage>
  {
    internal const string SEPARATOR = "##";

    private string logFile;
    private List<string> historicLogFiles;
    private FileStream localStorageStream;
    private StreamWriter localStorageStreamWriter;

    /// <summary>
    /// Line breaks inside header and message are replaced by this, so continuation lines are
    /// indented four spaces and can be told apart from new keyed lines.
    /// </summary>
    internal readonly string NEWLINE_W_OFFSET_4 = Environment.NewLine + "    ";


    public LocalStorageLogDistributor() 
    {
    }

    internal string LogFile
    {
      get { return this.logFile; }
    }

    internal List<string> HistoricLogFiles
    {
      get { return this.historicLogFiles; }
    }

    public override void ThreadHandler()
    {
      while (!this.stopped)
      {
        try
        {
          // The count is snapshotted, so items enqueued during a batch wait for the re-read after
          // that batch is written; for example, 120 queued items are written as 50, 50 and 20.
          int dequeueCount = this.queue.Count;
          bool hasBody = false;
          try
          {
            while (dequeueCount > 0)
            {
              using (TextBuilder trackBuffer = InstanceProvider.Get<TextBuilder>())
              {
                int bulkCount = 0;
                // bulkCount is post-incremented, so the test passes for values 0 to 49 and a batch
                // holds at most 50 messages.
                while (bulkCount++ < 50 && dequeueCount-- > 0 && this.queue.TryDequeue(out ClientLogMessage logLine))
                {
                  trackBuffer.Append(logLine.Time.ToString("HH:mm:ss")).Append(SEPARATOR);
                  trackBuffer.Append(logLine.Type).AppendLine();

                  trackBuffer.Append("HEADER").Append(SEPARATOR).Append(
                    (logLine.Header ?? string.Empty).Replace(Environment.NewLine, this.NEWLINE_W_OFFSET_4)).AppendLine();

                  trackBuffer.Append("MESSAGE").Append(SEPARATOR).Append(
                    (logLine.Message ?? string.Empty).Replace(Environment.NewLine, this.NEWLINE_W_OFFSET_4)).AppendLine();

                  trackBuffer.Append("TRACE").Append(SEPARATOR);
                  if(StringUtil.IsNotNullOrEmpty(logLine.Trace))
                  {
                    trackBuffer.AppendLine().Append(logLine.Trace);
                  }
                  
                  // Two line ends, plus the one WriteLine adds, leave a blank line between
                  // entries.
                  trackBuffer.AppendLine().AppendLine();//separator

                  hasBody = true;
                }

                this.localStorageStreamWriter.WriteLine(trackBuffer.ToString());
                dequeueCount = this.queue.Count;
              }
            }
          }
          finally
          {
            // The writer is flushed once per pass rather than per batch, and hasBody skips the
            // flush when nothing was dequeued.
            if(hasBody)
            {
              this.localStorageStreamWriter.Flush();
            }
            // This pause runs on every pass, including empty passes and ones that threw, so the
            // queue is polled roughly every 100 ms.
            System.Threading.Thread.Sleep(100);
          }
        }
        catch (ThreadAbortException)
        {
          this.stopped = true;
        }
        catch (ThreadInterruptedException)
        {
          this.stopped = true;
        }
        catch (Exception ex)
        {
          Logger.WriteError(ex, "LocalStorageLogDistributor.Handler");
        }
        // Quitting ends the loop after the current pass, so messages queued after that pass are
        // not written.
        if(ApplicationFramework.applicationStatus == ApplicationStatus.Quitting)
        {
          this.stopped = true;
        }
      }
    }

    protected override void OnInit()
    {
      // A non-null stream means the file is already open, so a repeated OnInit keeps it.
      if(this.localStorageStream == null)
      {
        this.logFile = DiagnosticsSection.Instance.GetLogFilename(DateTime.UtcNow);
        if (StringUtil.IsNotNullOrEmpty(this.logFile))
        {
          // Append keeps existing entries and writes new ones after them. FileShare.ReadWrite lets
          // other readers open the file while it is being written.
          this.localStorageStream = new FileStream(this.logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, 1024);
          this.localStorageStreamWriter = new StreamWriter(this.localStorageStream);
        }
      }
    }

    protected override void OnClose()
    {
      if (this.localStorageStreamWriter != null)
      {
        this.localStorageStreamWriter.Close();
      }
      // Both fields are cleared so a later OnInit opens a file again for the then-current time.
      this.localStorageStream = null;
      this.localStorageStreamWriter = null;
    }

    /// <summary>
    /// Null or empty names are ignored; the list is created on the first accepted name and keeps
    /// duplicates.
    /// </summary>
    public void AddLogFileHistory(string fileName)
    {
      if (StringUtil.IsNullOrEmpty(fileName))
      {
        return;
      }
      if (this.historicLogFiles == null)
      {
        this.historicLogFiles = new List<string>();
      }

      this.historicLogFiles.Add(fileName);
    }
  }
}
