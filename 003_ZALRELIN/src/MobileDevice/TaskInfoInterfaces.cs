/*
 * Task entries are looked up by id or by template name, each together with an ALH task type.
 * FindAll returns every entry of one type as an array, and Add also takes a ZKH notification type.
 */
using A;
using System.Collections;

namespace MobileDevice
{
	public interface ITaskInfoCollection : ICollection, IEnumerable
	{
		ITaskInfo Add(int id, string text, string templateName, ALH taskType, ZKH notificationType);

		ITaskInfo Find(int id, ALH taskType);

		ITaskInfo Find(string templateName, ALH taskType);

		ITaskInfo[] FindAll(ALH taskType);

		ITaskInfo this[int index] { get; }
	}

	public interface ITaskInfo
	{
		int Id { get; }

		string Text { get; }

		string TemplateName { get; }

		ALH TaskType { get; }

		ZKH NotificationType { get; }
	}
}
