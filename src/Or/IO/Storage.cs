/*
 * Wraps System.IO for text and binary files addressed by a directory and a file name. Public
 * methods check existence first, then call one private helper. Writes create a missing directory,
 * and appends fall back to a fresh write when the directory or file is absent. Reads return null
 * for a missing target, and deletes return true when there is nothing to delete. Each helper
 * rethrows any IO exception, so false only comes from the existence checks made after creating or
 * deleting.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;

namespace Or.IO
{
    /// <summary>
    /// 保存領域データを扱うための操作を行います.
    /// </summary>
    public class Storage
    {
        /// <summary>
        /// 新規のテキストファイルを作成します.
        /// </summary>
        /// <param name="path">パス.</param>
        /// <param name="fileName">ファイル名.</param>
        /// <param name="args">書き込むテキスト.</param>
        /// <returns>true 成功 false 失敗</returns>
        public bool NewWriteText(string path, string fileName, string args)
        {
            // Returns false only when the directory still does not exist after CreateDirectory; IO
            // errors propagate as exceptions.
            if( !DirectoryCheck(path) ){ if( !DirectoryCreate(path) ){ return false; } }
            return CreateText(path, fileName, args);
        }

        /// <summary>
        /// 新規のバイナリファイルを作成します.
        /// </summary>
        /// <param name="path">パス.</param>
        /// <param name="fileName">ファイル名.</param>
        /// <param name="args">書き込むバイナリ.</param>
        /// <returns>true 成功 false 失敗</returns>
        public bool NewWriteByte(string path, string fileName, byte[] args)
        {
            if( !DirectoryCheck(path) ){ if( !DirectoryCreate(path) ){ return false; } }
            return CreateByte(path, fileName, args);
        }

        /// <summary>
        /// テキストファイルに追記を行います、存在しない場合は新規作成を行います.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="args">Arguments.</param>
		public bool AppendWriteText(string path, string fileName, string args)
		{
            // The fresh file gets the text as is, while AppendText writes a line terminator after
            // it, so the first entry ends without a newline but later ones end with one.
            if( !DirectoryCheck(path) ){ return NewWriteText(path, fileName, args); }
            if( !FileCheck(path, fileName) ){ return NewWriteText(path, fileName, args); }
			return AppendText(path, fileName, args);
		}

        /// <summary>
        /// バイナリファイルに追記を行います、存在しない場合は新規作成を行います.
        /// </summary>
        /// <param name="path">パス.</param>
        /// <param name="fileName">ファイル名.</param>
        /// <param name="args">用データ.</param>
        /// <returns>true 成功 false 失敗</returns>
        public bool AppendWriteByte(string path, string fileName, byte[] args)
        {
            if( !DirectoryCheck(path) ){ return NewWriteByte(path, fileName, args); }
            if( !FileCheck(path, fileName) ){ return NewWriteByte(path, fileName, args); }
            return AppendByte(path, fileName, args);
        }

        /// <summary>
        /// テキストファイルを読み込みます.
        /// </summary>
        /// <returns>ファイルのテキスト or null.</returns>
        public string ReadText(string path, string fileName)
        {
            if( !DirectoryCheck(path) ){ return null; }
            if( !FileCheck(path, fileName) ){ return null; }
            return ReadFileText(path, fileName);
        }

        /// <summary>
        /// バイナリファイルを読み込みます.
        /// </summary>
        /// <returns>ファイルのバイナリ or null.</returns>
        public byte[] ReadByte(string path, string fileName)
        {
            if( !DirectoryCheck(path) ){ return null; }
            if( !FileCheck(path, fileName) ){ return null; }
            return ReadFileByte(path, fileName);
        }

		/// <summary>
		/// ファイルを削除します.
		/// </summary>
		public bool DeleteFile(string path, string fileName)
		{
            // A missing directory or file counts as already deleted.
            if( !DirectoryCheck(path) ){ return true; }
            if( !FileCheck(path, fileName) ){ return true; }
			return RemoveFile(path, fileName);
		}

		/// <summary>
		/// ディレクトリを削除します. 中身のファイルも一緒に削除されます. 注意してください.
		/// </summary>
		public bool DeleteDirectory(string path)
		{
            if( !DirectoryCheck(path) ){ return true; }
			return RemoveDirectory(path);
		}

		//ディレクトリのチェック
		private bool DirectoryCheck(string path)
		{
			if (Directory.Exists(path) == true) {
                return true;
			}
			return false;
		}

		//ディレクトリの作成
		private bool DirectoryCreate(string path)
		{
			try{
				Directory.CreateDirectory(path);
			}catch(System.Exception e){
				throw e;
			}

			return DirectoryCheck(path);
		}

		//ファイルのチェック
		private bool FileCheck(string path, string fileName)
		{
			// Paths are joined with a forward slash, so "save" and "a.txt" give "save/a.txt".
			if (File.Exists (path + @"/" + fileName) == true) {
				return true;
			}
			return false;
		}

		//書き込み
		private bool AppendText(string path, string fileName, string args)
		{
			try {
				FileInfo fileInfo = new FileInfo(path + @"/" + fileName);
				StreamWriter writer = fileInfo.AppendText();
				// WriteLine adds a line terminator after the text.
				writer.WriteLine(args);
				writer.Flush();
				writer.Close();
				return true;
			}
			catch(System.Exception e){
				throw e;
			}
		}

		//書き込み(バイナリ専用)
		private bool AppendByte(string path, string fileName, byte[] args)
		{
			try{
                // FileMode.Append opens at the end of the file and creates it if missing.
                FileStream fs = new FileStream(path + @"/" + fileName, FileMode.Append, FileAccess.Write);
                fs.Write(args, 0, args.Length);
                fs.Flush();
                fs.Close();
				return true;
			}catch(System.Exception e){
				throw e;
			}
		}

		//新規ファイルの作成
		private bool CreateText(string path, string fileName, string args)
		{
			try{
				// Overwrites any existing file; Encoding.UTF8 writes a byte order mark at the
				// start.
				File.WriteAllText(path + @"/" + fileName, args, Encoding.UTF8); //UTF-8で保存
			}catch(System.Exception e){
				throw e;
			}

			// Success is confirmed by checking that the file now exists.
			return FileCheck(path, fileName);
		}
		
		//新規ファイルの作成(バイナリ専用)
		private bool CreateByte(string path, string fileName, byte[] args)
		{
            foreach(byte b in args)
            {
                Debug.Log(b);
            }

			try{
                File.WriteAllBytes (path + @"/" + fileName, args);
			}catch(System.Exception e){
				throw e;
			}

			return FileCheck(path, fileName);
		}

		//読み込み
		private string ReadFileText(string path, string fileName)
		{
			string ret = null;
			
			try {
				ret = File.ReadAllText(path + @"/" + fileName);
			}
			catch(System.Exception e){
				throw e;
			}
			
			return ret;
		}

		//読み込み(バイナリ専用)
		private byte[] ReadFileByte(string path, string fileName)
		{
			try {
				return File.ReadAllBytes(path + @"/" + fileName);
			}
			catch(System.Exception e){
				throw e;
			}
		}

		//ディレクトリとファイルの削除
		private bool RemoveDirectory (string path)
		{
			try{
				// The recursive delete removes all files and subdirectories.
				Directory.Delete(path, true);
			}catch(System.Exception e){
				throw e;
			}
	
			// Reports false if the directory still exists after the call.
			if (DirectoryCheck(path)) {
				return false;
			}
			return true;
		}

		//ファイルの削除
		private bool RemoveFile (string path, string fileName)
		{
			try {
				File.Delete(path + @"/" + fileName);
			}catch(System.Exception e){
				throw e;
			}

			if (FileCheck(path, fileName)) {
				return false;
			}
			return true;
		}
	}
}
