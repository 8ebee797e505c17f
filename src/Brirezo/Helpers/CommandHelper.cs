using System;
using System.Collections.Generic;
using MimeTia;
using Or.DI;
using Brirezo.Services;
using Brirezo.Core;
using Brirezo.Commands;

namespace Brirezo.Helpers
{
	/// <summary>
	/// コマンドのヘルパークラス
	/// </summary>
	public class CommandHelper
	{
		/// <summary>
		/// 単一インスタンス
		/// </summary>
		private static CommandHelper s_instance;
		
		/// <summary>
		/// コマンド
		/// </summary>
		private Dictionary<string, Command> m_commands = new Dictionary<string, Command>();

		public CommandHelper()
		{
		}
				
		/// <summary>
		/// コマンドを生成する
		/// </summary>
		/// <typeparam name="T">コマンドの型</typeparam>
		/// <returns>コマンドのインスタンス</returns>
		private T InternalMake<T>() where T : Command
		{
			// Commands are cached by short type name, so two command types with the same name in
			// different namespaces share one slot and the cast below fails for the second.
			string typeName = typeof (T).Name;

			if (!m_commands.ContainsKey (typeName))
			{
				// Each command type is created once through its parameterless constructor and
				// reused for every later Make call.
				m_commands.Add (typeName, (Command) Activator.CreateInstance<T> ());
			}

			return (T) m_commands [typeName];
		}

		/// <summary>
		/// コマンドを生成する
		/// </summary>
		/// <typeparam name="T">コマンドの型</typeparam>
		/// <returns>コマンドのインスタンス</returns>
		public static T Make<T>() where T : Command
		{
			// Every caller gets the same shared instance per type, so any state a command keeps
			// carries over between uses.
			return instance.InternalMake<T> ();
		}

		/// <summary>
		/// インスタンス生成
		/// </summary>
		static CommandHelper ()
		{
		}

		/// <summary>
		/// 単一インスタンス
		/// </summary>
		private static CommandHelper instance {
			get {
				// Lazy creation without locking; only safe while all callers run on one thread.
				if (s_instance == null) {
					s_instance = new CommandHelper ();
				}

				return s_instance;
			}
		}
	}
	
}
