/*
 * Byte-backed enums for background, check/radio appearance and font options. Each member's
 * EnumMemberSqlValue gives its stored string, which for the background and font enums matches the
 * corresponding CSS keyword. Numbering from 1 leaves the default 0 matching no member.
 */
using System;
using Sage.Shared.Core;

namespace Valdaza.Kernel.Tags.Enum
{

	[EnumSqlType(typeof(string))]
	public enum ValdazaBackgroundPositionEnum : byte
	{
		[EnumMemberSqlValue("top")]
		TOP = 1,
		[EnumMemberSqlValue("bottom")]
		BOTTOM = 2,
		[EnumMemberSqlValue("left")]
		LEFT = 3,
		[EnumMemberSqlValue("right")]
		RIGHT = 4,
		[EnumMemberSqlValue("center")]
		CENTER = 5
	}
	[EnumSqlType(typeof(string))]
	public enum ValdazaBackgroundRepeatEnum : byte
	{
		/// <summary>
		/// Identifiers drop the hyphen that the stored value keeps: REPEATX is stored as
		/// "repeat-x".
		/// </summary>
		[EnumMemberSqlValue("repeat-x")]
		REPEATX = 1,
		[EnumMemberSqlValue("repeat-y")]
		REPEATY = 2,
		[EnumMemberSqlValue("no-repeat")]
		NOREPEAT = 3,
		[EnumMemberSqlValue("repeat")]
		REPEAT = 4
	}
	[EnumSqlType(typeof(string))]
	public enum ValdazaCheckRadioAppearanceEnum : byte
	{
		[EnumMemberSqlValue("normal")]
		NORMAL = 1,
		[EnumMemberSqlValue("radio")]
		RADIO = 2,
		[EnumMemberSqlValue("check")]
		CHECK = 3,
		[EnumMemberSqlValue("cross")]
		CROSS = 4,
		[EnumMemberSqlValue("diamond")]
		DIAMOND = 5,
		[EnumMemberSqlValue("square")]
		SQUARE = 6,
		[EnumMemberSqlValue("star")]
		STAR = 7
	}
	[EnumSqlType(typeof(string))]
	public enum ValdazaFontSizeEnum : byte
	{
		/// <summary>
		/// Underscores in these identifiers stand for hyphens in the stored values, as XX_SMALL for
		/// "xx-small".
		/// </summary>
		[EnumMemberSqlValue("xx-small")]
		XX_SMALL = 1,
		[EnumMemberSqlValue("x-small")]
		X_SMALL = 2,
		[EnumMemberSqlValue("small")]
		SMALL = 3,
		[EnumMemberSqlValue("medium")]
		MEDIUM = 4,
		[EnumMemberSqlValue("large")]
		LARGE = 5,
		[EnumMemberSqlValue("x-large")]
		X_LARGE = 6,
		[EnumMemberSqlValue("xx-large")]
		XX_LARGE = 7
	}
	/// <summary>
	/// Unlike the enums above, this one has no EnumSqlType attribute, though its members carry
	/// stored values.
	/// </summary>
	public enum ValdazaFontStyleEnum : byte
	{
		[EnumMemberSqlValue("normal")]
		NORMAL = 1,
		[EnumMemberSqlValue("italic")]
		ITALIC = 2
	}
}
