/*
 * Byte-backed enums for a dictionary's design-time type and an entry's type. EnumMemberSqlValue
 * gives each mapped member its stored string, and numbering from 1 leaves the default 0 matching
 * no member.
 */
using Sage.Shared.Core;

namespace Valdaza.Kernel.Tags.Dictionaries
{
	[EnumSqlType(typeof(string))]
	public enum ValdazaDictionaryTypeEnum : byte
	{
		[EnumMemberSqlValue("none")]
		NONE = 1,
		[EnumMemberSqlValue("parameters")]
		PARAMETERS = 2,
		[EnumMemberSqlValue("images")]
		IMAGES = 3
	}
	[EnumSqlType(typeof(string))]
	public enum ValdazaEntryTypeEnum : byte
	{
		None = 1,
		[EnumMemberSqlValue("color")]
		Color = 2,
		[EnumMemberSqlValue("image")]
		Image = 3,
		[EnumMemberSqlValue("dyn_image")]
		DynImage = 4,
		[EnumMemberSqlValue("fontsize")]
		FontSize = 5,
		[EnumMemberSqlValue("font")]
		Font = 6,
		[EnumMemberSqlValue("combobox")]
		Combobox = 7,
		[EnumMemberSqlValue("hidden")]
		Hidden = 8
	}
}
