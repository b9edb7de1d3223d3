/*
 * Declares log colours with Auto as zero, and four log levels ordered from Info up to Error.
 */
namespace SyneDor.Engine {
	public enum LogColor:uint {
		Auto = 0,
		Black = 1,
		Gray1 = 2,
		Gray2 = 3,
		Gray3 = 4,
		Gray4 = 5,
		Gray5 = 6,
		Gray6 = 7,
		White = 8,
		Red = 9,
		Orange = 10,
		Yellow = 11,
		Lime = 12,
		Teal = 13,
		Blue = 14,
		Lilac = 15,
		Brown = 16,
	}

	internal enum LogLevel:uint {
		Info = 0,
		Debug = 1,
		Warning = 2,
		Error = 3,
	}
}
