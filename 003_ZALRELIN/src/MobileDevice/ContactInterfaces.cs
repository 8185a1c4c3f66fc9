/*
 * Lays out contact data as a manager holding contacts, groups, accounts, task information and
 * settings, plus a family of generic field collections. IFieldCollection is the base list, with
 * Add, Find by integer id and RejectChanges. ILabeledFieldCollection adds creation by numeric type
 * or by label string, and ITextFieldCollection also sets the value in the same call. Group
 * memberships and plain string fields build on the same base.
 */
using A;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MobileDevice
{
	public interface IContactManager : QJK
	{
		IContactCollection Contacts { get; }

		IContactGroupCollection Groups { get; }

		IContactAccountCollection Accounts { get; }

		ITaskInfoCollection Tasks { get; }

		IContactSettings Settings { get; }
	}

	public interface INotable
	{
		string Note { get; set; }

		string Url { get; set; }
	}

	public interface IContactGroup : XVD, ANH, INotable, YJK
	{
		string Name { get; set; }

		string Remark { get; set; }

		int MemberCount { get; set; }

		FLH[] Members { get; }
	}

	public interface IContactAccount
	{
		string Name { get; }

		string AccountType { get; }

		ContactLocation Location { get; }

		bool IsDefault { get; }
	}

	public enum ContactLocation
	{
		Unknown = 0,
		Local = 1,
		Cloud = 2,
		SIM = 3
	}

	/// <summary>
	/// T is constrained to TLH, so every element type in this family of collections must implement
	/// it.
	/// </summary>
	public interface IFieldCollection<T> : IList<T>, ICollection<T>, IEnumerable<T>, IEnumerable where T : TLH
	{
		T Add();

		T Find(int id);

		void RejectChanges();
	}

	public interface ILabeledFieldCollection<T> : IFieldCollection<T>, IList<T>, ICollection<T>, IEnumerable<T>, IEnumerable where T : ILabeledField
	{
		T Add(int type);

		T Add(string label);
	}

	public interface ITextFieldCollection<T> : ILabeledFieldCollection<T>, IFieldCollection<T>, IList<T>, ICollection<T>, IEnumerable<T>, IEnumerable where T : ITextField
	{
		T Add(string label, string value);

		T Add(int type, string value);
	}

	public interface IGroupMembership : TLH, ICloneable, ANH, XVD
	{
		int GroupId { get; set; }

		string GroupName { get; }
	}

	public interface IGroupMembershipCollection : IFieldCollection<IGroupMembership>, IList<IGroupMembership>, ICollection<IGroupMembership>, IEnumerable<IGroupMembership>, IEnumerable
	{
		IGroupMembership Add(int groupId);

		/// <summary>
		/// This overload checks by group id, while the Contains(T) inherited from ICollection takes
		/// a membership object.
		/// </summary>
		bool Contains(int groupid);
	}

	public interface IStringFieldCollection : IFieldCollection<ZLH>, IList<ZLH>, ICollection<ZLH>, IEnumerable<ZLH>, IEnumerable
	{
		ZLH Add(string value);
	}
}
