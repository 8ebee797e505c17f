/*
 * Translates Unity log severities into LoggerGUI.LogFilter categories, and each category into the
 * text color used to draw it. A log entry's LogType can therefore be chained through GetFilter and
 * then GetContentColor.
 */
using UnityEngine;

namespace Brirezo.Core {
	public static class LogTypeExtension {
		public static LoggerGUI.LogFilter GetFilter (this LogType self) {
			switch (self) {
				case LogType.Assert: { return LoggerGUI.LogFilter.ERROR; }
				case LogType.Error: { return LoggerGUI.LogFilter.ERROR; }
				case LogType.Exception: { return LoggerGUI.LogFilter.ERROR; }
				case LogType.Log: { return LoggerGUI.LogFilter.LOG; }
				case LogType.Warning: { return LoggerGUI.LogFilter.WARNING; }
				// Any LogType not listed above falls back to ALL.
				default: { return LoggerGUI.LogFilter.ALL; }
			}
		}
	}

	public static class LogFilterExtension {
		public static Color GetContentColor (this LoggerGUI.LogFilter self) {
			switch (self) {
				case LoggerGUI.LogFilter.LOG: { return Color.white; }
				case LoggerGUI.LogFilter.WARNING: { return Color.yellow; }
				case LoggerGUI.LogFilter.ERROR: { return Color.red; }
				default: { return Color.white; }
			}
		}
	}
}
