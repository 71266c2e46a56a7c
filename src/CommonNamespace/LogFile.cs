/*
 * Writes text to numbered log files that roll over after a set number of AddLine writes. Each
 * rolled file starts again with the first line ever logged.
 */
using System;
using System.IO;

namespace CommonNamespace
{
	class LogFile
	{
		private int m_opencnt = 0;
		private int m_maxreccnt;
		private int m_reccnt;
		private string m_folder = "";
		private string m_filename = "";
		private string m_fileext = "";
		private string m_firstline = "";
		private StreamWriter m_file;

		public LogFile(string folder, string filename, string fileext, int maxreccnt)
		{
			m_folder = folder;
			m_filename = filename;
			m_fileext = fileext;
			m_maxreccnt = maxreccnt;
		}

		public int RecCnt
		{
			get
			{
				return m_reccnt;
			}
		}
	
		public void Open()
		{
			m_reccnt = 0;

			try
			{
				if (!Directory.Exists(m_folder)) {
					Directory.CreateDirectory(m_folder);
				}

				// Names run folder\name_001.ext, _002 and so on. FileMode.Create overwrites an
				// existing file of that name, and FileShare.Read lets others read it while it is
				// open.
				string filename = string.Format("{0}\\{1}_{2}.{3}", m_folder, m_filename, (++m_opencnt).ToString("D3"), m_fileext);
				
				// Failures are swallowed and leave m_file null, so AddLine skips the write and
				// tries Open again on its next call.
				m_file = new StreamWriter(new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read), System.Text.Encoding.GetEncoding(1251));
			}
			catch (Exception)
			{
			}
		}
		
		public void Close()
		{
			try
			{
				if (m_file != null) {
					m_file.Close();
					m_file = null;
				}	
			}
			catch (Exception)
			{
			}
		}

		public void AddLine(string str)
		{
			if (m_firstline.Equals(""))
			{
				m_firstline = str;
			}
			
			if (m_file == null)
			{
				Open();
			}
			else if (m_reccnt >= m_maxreccnt)
			{
				// Example with maxreccnt 3: header H and lines a and b fill the first file.
				// Writing c opens _002 and writes H (count 1), then c (count 2), so the header
				// counts toward the limit.
				Close();
				Open();
				AddLine(m_firstline);
			}
			
			try
			{
				if (m_file != null) {
					m_file.Write(str);
					m_file.Flush();
					m_reccnt++;
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
