using UnityEngine;
using System.IO;
using System;
using System.Text;

namespace Our
{
	/// <summary>
	/// Holds no state; Get creates one shared instance on the first call and returns it afterwards.
	/// </summary>
	public class FileUtils
	{
		////////////////////////////////////////////////////////////
		#region CONST

		private const string TAG = "FileUtils: ";	// tag for debug messages

		#endregion

		////////////////////////////////////////////////////////////
		#region PRIVATE

		private static FileUtils _Instance;	// singleton of FileUtils

		#endregion
		////////////////////////////////////////////////////////////
		#region CONSTRUCTOR

		/// <summary>
		/// Constructor. Do not use it! Use Get instead.
		/// </summary>
		public FileUtils()
		{
		}

		/// <summary>
		/// Static constructor.
		/// </summary>
		static FileUtils()
		{
		}

		#endregion

		////////////////////////////////////////////////////////////
		#region PUBLIC

		/// <summary>
		/// Get instance of FileUtils.
		/// </summary>
		/// <returns>Instance of FileUtils.</returns>
		public static FileUtils Get()
		{
			if ( _Instance == null )
			{
				// create instance
				_Instance = new FileUtils();
			}
			
			return _Instance;
		}

		// write file
#region WRITE_FILE

		/// <summary>
		/// Read file.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <param name="data">Output data. </param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool ReadFile(string path, out byte[] data)
		{
			// Stays null when the file is missing or reading fails; both cases return false.
			data = null;

			try
			{
				// check if file already exists
				if ( File.Exists( path ) )
				{
					// open file
					using ( FileStream fs = new FileStream( path, FileMode.Open, FileAccess.Read ) )
					{
						// read streaming data
						using ( BinaryReader bw = new BinaryReader( fs ) )
						{
							data = bw.ReadAllBytes();
						}

						fs.Close();
					}

					// succeeded
					return true;
				}

				// A missing file returns false without logging; only exceptions are logged.
				return false;
			}
			catch ( Exception exception )
			{
				// log exception
				Debug.LogException( exception );
				return false;
			}
		}

		/// <summary>
		/// Read file.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <param name="data">Output data. </param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool ReadFile(string path, out string data)
		{
			data = null;
			
			try
			{
				// check if file already exists
				if ( File.Exists( path ) )
				{
					// open file
					using ( StreamReader sr = new StreamReader( path ) )
					{
						// StreamReader detects the encoding from a byte order mark and reads as
						// UTF-8 otherwise.
						data = sr.ReadToEnd();
					}
					
					// succeeded
					return true;
				}
				
				return false;
			}
			catch ( Exception exception )
			{
				// log exception
				Debug.LogException( exception );
				return false;
			}
		}

		/// <summary>
		/// Write file.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <param name="data">Data to write.</param>
		/// <param name="append">If true, data are added to file; otherwise file is overwritten.</param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool WriteFile(string path, byte[] data, bool append)
		{
			return WriteFile( path, data, append, Encoding.Default );
		}

		/// <summary>
		/// Write file.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <param name="data">Data to write.</param>
		/// <param name="append">If true, data are added to file; otherwise file is overwritten.</param>
		/// <param name="encoding">Encoding type.</param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool WriteFile(string path, byte[] data, bool append, Encoding encoding)
		{
			// A relative path resolves against the current working directory; missing parent
			// directories, including nested ones, are created before writing.
			try
			{
				// directory path
				string dir_path = Path.GetDirectoryName( Path.GetFullPath( path ) );
				
				// check if directory exists
				if ( !Directory.Exists( dir_path ) )
				{
					// create directory
					Directory.CreateDirectory( dir_path );
				}

				// open file
				using ( FileStream fs = new FileStream( path, append ? FileMode.Append : FileMode.Create, FileAccess.Write ) )
				{
					// save streaming data
					using ( BinaryWriter bw = new BinaryWriter( fs ) )
					{
						// Write(byte[]) writes the raw bytes with no length prefix, so
						// ReadFile(string, out byte[]) returns exactly these bytes.
						bw.Write( data );

						bw.Close();
					}
					
					fs.Close();
				}

				// succeeded
				return true;
			}
			catch ( Exception exception )
			{
				// log exception
				Debug.LogException( exception );
				return false;
			}
		}

		/// <summary>
		/// Write file.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <param name="data">Data to write.</param>
		/// <param name="append">If true, data are added to file; otherwise file is overwritten.</param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool WriteFile(string path, string data, bool append)
		{
			// Encoding.Default depends on the runtime, so the same string may be written as
			// different bytes on different platforms.
			return WriteFile( path, data, append, Encoding.Default );
		}
		
		/// <summary>
		/// Write file.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <param name="data">Data to write.</param>
		/// <param name="append">If true, data are added to file; otherwise file is overwritten.</param>
		/// <param name="encoding">Encoding type.</param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool WriteFile(string path, string data, bool append, Encoding encoding)
		{
			try
			{
				// directory path
				string dir_path = Path.GetDirectoryName( Path.GetFullPath( path ) );
				
				// check if directory exists
				if ( !Directory.Exists( dir_path ) )
				{
					// create directory
					Directory.CreateDirectory( dir_path );
				}
				
				// open file
				using ( StreamWriter sw = new StreamWriter( path, append, encoding ) )
				{
					// save data
					sw.Write( data );

					sw.Close();
				}
				
				// succeeded
				return true;
			}
			catch ( Exception exception )
			{
				// log exception
				Debug.LogException( exception );
				return false;
			}
		}

		/// <summary>
		/// Delete file.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool DeleteFile(string path)
		{
			try
			{
				// check if file already exists
				if ( File.Exists( path ) )
				{
					File.Delete( path );
					return true;
				}
				
				// A missing file gives false, the same result as a failed delete.
				return false;
			}
			catch( Exception exception )
			{
				// log exception
				Debug.LogException( exception );
				return false;
			}
		}

		/// <summary>
		/// Check if file exists.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <returns>True if file exists.</returns>
		public bool FileExists(string path)
		{
			bool result;
			
			try
			{
				// check if file already exists
				result = File.Exists( path );
			}
			catch( Exception exception )
			{
				// log exception
				Debug.LogException( exception );
				// An exception here is logged and reported as a missing file.
				result = false;
			}
			
			return result;
		}

		/// <summary>
		/// Deletes all files contained in directory located on given path.
		/// </summary>
		/// <param name="path">Directory path.</param>
		/// <param name="recursive">Recursive option.</param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool DeleteAllFilesInDirectory(string path, bool recursive)
		{
			try
			{
				DirectoryInfo dir_info = new DirectoryInfo( path );
				
				// check if directory exists
				if ( dir_info.Exists )
				{
					SearchOption search_option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

					// With "*" every file is matched; subdirectories themselves are kept even with
					// recursive set.
					FileInfo[] file_infos = dir_info.GetFiles( "*", search_option );

					foreach ( FileInfo file_info in file_infos )
					{
						// If one delete throws, files deleted before it stay deleted and the
						// method returns false.
						file_info.Delete();
					}

					return true;
				}
				
				// Only a missing directory gives false here; an existing empty directory gives
				// true.
				return false;
			}
			catch( Exception exception )
			{
				// log exception
				Debug.LogException( exception );
				return false;
			}
		}

#endregion

		#endregion
	}
}
