/// <summary>
/// Holds the string names used for animator states and values. Player names are built from a mode
/// (Walk, Skates, Transporter, Bear), then an optional Carry, then an optional Glasses, and end in
/// "@". The Faint names put "Faint" after the "@" and have no Carry forms; SkateFaint's value is
/// "Skates@Faint" even though the field name lacks the s. Character holds DirectionX, DirectionZ,
/// IsIdle and eight direction names. Because these are const, their values are built into every
/// caller at compile time.
/// </summary>
public class AnimationStateName
{
	public class Player
	{
		public const string Walk = "Walk@";
		public const string WalkGlasses = "WalkGlasses@";
		public const string WalkCarry = "WalkCarry@";
		public const string WalkCarryGlasses = "WalkCarryGlasses@";
		public const string Skates = "Skates@";
		public const string SkatesGlasses = "SkatesGlasses@";
		public const string SkatesCarry = "SkatesCarry@";
		public const string SkatesCarryGlasses = "SkatesCarryGlasses@";
		public const string Transporter = "Transporter@";
		public const string TransporterGlasses = "TransporterGlasses@";
		public const string TransporterCarry = "TransporterCarry@";
		public const string TransporterCarryGlasses = "TransporterCarryGlasses@";
		public const string Bear = "Bear@";
		public const string BearGlasses = "BearGlasses@";
		public const string BearCarry = "BearCarry@";
		public const string BearCarryGlasses = "BearCarryGlasses@";

		public const string WalkFaint = "Walk@Faint";
		public const string WalkGlassesFaint = "WalkGlasses@Faint";
		public const string SkateFaint = "Skates@Faint";
		public const string SkatesGlassesFaint = "SkatesGlasses@Faint";
		public const string TransporterFaint = "Transporter@Faint";
		public const string TransporterGlassesFaint = "TransporterGlasses@Faint";
		public const string BearFaint = "Bear@Faint";
		public const string BearGlassesFaint = "BearGlasses@Faint";
	}

	public class Character
	{
		public const string DirectionX = "DirectionX";
		public const string DirectionZ = "DirectionZ";
		public const string IsIdle = "IsIdle";

		public const string Down = "Down";
		public const string Up = "Up";
		public const string Left = "Left";
		public const string LeftDown = "LeftDown";
		public const string LeftUp = "LeftUp";
		public const string Right = "Right";
		public const string RightDown = "RightDown";
		public const string RightUp = "RightUp";
	}
}
