/*
 * Declares enumerations in three namespaces: drawing modes, character stat kinds, sprite animation
 * keys, and four logical gamer indices, One through Four.
 */
using Microsoft.Xna.Framework;
namespace test.GameComponents
{
	public enum DrawMode
	{
		Center,
		Fill
	}

	public enum StatType
	{
		hp,
		mp,
		maxhp,
		maxmp,
		str,
		def,
		matk,
		speed,
		stam
	}
}
namespace test.SpriteClasses
{
	public enum AnimationKey
	{
		Down,
		Up,
		Left,
		Right,
		Trigger,
		Special
	}
}

namespace test.GameScreens
{
	public enum LogicalGamerIndex
	{
		One,
		Two,
		Three,
		Four
	}
}
