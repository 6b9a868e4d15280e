using System;
using System.Text;
using System.Globalization;
using System.Security;
using System.Security.Permissions;
using System.Drawing;

#pragma warning disable 1591

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Read-only instances point straight at a shared static table, while writable instances own a
	/// private copy, so SetColor on one writable palette never touches another palette.
	/// </summary>
	public sealed class TerminalPalette
	{
	/// <summary>
	/// Each entry packs alpha in bits 24-31, red in 16-23, green in 8-15 and blue in 0-7. GetColor
	/// and SetColor both use this layout.
	/// </summary>
	private uint[] colors;
	/// <summary>
	/// When true, colors is a shared static table, and SetColor refuses to write to it.
	/// </summary>
	private bool isReadOnly;
	/// <summary>
	/// Rises by one on each successful SetColor, so comparing two readings shows whether any colour
	/// changed in between.
	/// </summary>
	private int version;
	private enum PaletteType
	{
		Ansi = 0,
		Dos = 1,
		Sco = 2,
		Pick = 3
	}
	/// <summary>
	/// Filled in the static constructor before the shared instances are built, because the instance
	/// constructor reads these tables.
	/// </summary>
	private static uint[] scoColors;

	private static uint[] pickColors;

	private static uint[] ansiColors;

	private static uint[] dosColors;

	/// <summary>
	/// These four are built read-only, so SetColor on them throws TerminalException; a caller
	/// wanting different colours must build its own palette.
	/// </summary>
	private static readonly TerminalPalette dos;
	private static readonly TerminalPalette pick;
	private static readonly TerminalPalette sco;
	private static readonly TerminalPalette ansi;

	/// <summary>
	/// Gives a writable copy of the ANSI table, the same length as that table.
	/// </summary>
	public TerminalPalette() : this(PaletteType.Ansi, false)
	{
	}

	/// <summary>
	/// Gives a writable ANSI-based palette of the given length; sizes below 256 throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	public TerminalPalette(int paletteSize) : this(PaletteType.Ansi, false, paletteSize)
	{
	}

	private TerminalPalette(PaletteType paletteType, bool isReadOnly) : this(paletteType, isReadOnly, null)
	{
	}

	/// <summary>
	/// A null paletteSize means "use the source table's length"; it is only range-checked when a
	/// value is given.
	/// </summary>
	private TerminalPalette(PaletteType paletteType, bool isReadOnly, int? paletteSize)
	{
		if (paletteSize != null && paletteSize < 256)
		{
			throw new ArgumentOutOfRangeException("paletteSize", paletteSize, "Palette size must be greater or equal than 256.");
		}
		this.isReadOnly = isReadOnly;
		// Any value other than Dos, Sco or Pick falls through to the ANSI table.
		switch (paletteType)
		{
			case PaletteType.Dos:
				colors = dosColors;
				break;

			case PaletteType.Sco:
				colors = scoColors;
				break;

			case PaletteType.Pick:
				colors = pickColors;
				break;

			default:
				colors = ansiColors;
				break;
		}
		// Writable palettes copy the table so changes stay local. A size larger than the table
		// leaves the extra entries at 0, and a smaller size is never reached because of the 256
		// check.
		if (!this.isReadOnly)
		{
			var previous = colors;
			colors = new uint[paletteSize ?? previous.Length];
			// Math.Min keeps the copy within both arrays; for example, a 300-entry palette copies
			// as many source entries as exist and leaves the rest zero.
			Array.Copy(previous, 0, colors, 0, Math.Min(previous.Length, colors.Length));
		}
	}

	/// <summary>
	/// Maps a palette index to an SGR parameter string. Indexes 0-7 use the 30/40 range, 8-15 use
	/// the 90/100 range, and anything higher uses the extended 38;5;n or 48;5;n form.
	/// </summary>
	internal static string GetAnsiColorCode(int index, bool foreground)
	{
		if (index < 8)
		{
			// For example, index 3 as foreground gives 3 + 30 = "33".
			var colorValue = index + (foreground ? 30 : 40);
			return colorValue.ToString(CultureInfo.InvariantCulture);
		}

		if (index < 16)
		{
			// For example, index 12 as background gives 12 - 8 + 100 = "104".
			return (index - 8 + (foreground ? 90 : 100)).ToString(CultureInfo.InvariantCulture);
		}

		// For example, index 200 as foreground gives "38;5;200".
		return (foreground ? "38" : "48") + ";5;" + index;
	}

	/// <summary>
	/// Unpacks the stored 32-bit value into its four byte channels. For example, 0x80FF4020 gives
	/// alpha 0x80, red 0xFF, green 0x40 and blue 0x20.
	/// </summary>
	public Color GetColor(int index)
	{
		// The valid range follows this palette's actual length, which may be larger than 256 for
		// palettes built with an explicit size.
		if (index < 0 || index >= colors.Length)
		{
			throw new ArgumentOutOfRangeException("index", index, string.Format("Palette index must be greater or equal than 0 and less than {0}.", colors.Length));
		}
		var c = colors[index];
		var alpha = (byte) (c >> 24);
		var red = (byte) ((c >> 16) & 0xFFu);
		var green = (byte) ((c >> 8) & 0xFFu);
		var blue = (byte) (c & 0xFFu);
		return Color.FromArgb(alpha, red, green, blue);
	}

	public void SetColor(int index, Color color)
	{
		if (index < 0 || index >= colors.Length)
		{
			throw new ArgumentOutOfRangeException("index", index, string.Format("Palette index must be greater or equal than 0 and less than {0}.", colors.Length));
		}
		// The index is checked first, so a bad index on a read-only palette reports the range
		// error rather than the read-only error.
		if (isReadOnly)
		{
			throw new TerminalException(TerminalExceptionStatus.OperationFailed, "Cannot change read-only palette. Create a new palette to change colors.");
		}
		// Packs the channels in the same layout GetColor unpacks, so reading back the index
		// returns an equal ARGB colour.
		var value = ((uint) color.R << 16) | ((uint) color.G << 8) | (uint) color.B | ((uint) color.A << 24);
		colors[index] = value;
		// The version only changes after the store succeeds; failed calls leave it as it was.
		version++;
	}

	public static TerminalPalette Ansi { get { return TerminalPalette.ansi; } }

	public static TerminalPalette Dos { get { return TerminalPalette.dos; } }

	/// <summary>
	/// Read-only indexer that goes through GetColor, with the same range check and exception.
	/// </summary>
	public Color this[int index] { get { return GetColor(index); } }

	public static TerminalPalette Pick { get { return TerminalPalette.pick; } }

	public static TerminalPalette Sco { get { return TerminalPalette.sco; } }

	internal int Version { get { return version; } }
		/// <summary>
		/// Builds the four tables first, then the four read-only instances. Those instances keep
		/// references to the tables rather than copies, so the order matters.
		/// </summary>
		static TerminalPalette()
		{
			// Each number uses the packed ARGB layout described on colors.
			scoColors = new uint[] {4278190080u, 4278190267u, 4278237952u, 4278238139u, 4290445312u, 4290445499u, 4290493184u, 4290493371u, 4283782485u, 4283782655u, 4283826005u, 4283826175u, 4294923605u, 4294923775u, 4294967125u, 4294967295u, 4278190080u, 4278190175u, 4278190215u, 4278190255u, 4278190295u, 4278190335u, 4278214400u, 4278214495u, 4278214535u, 4278214575u, 4278214615u, 4278214655u, 4278224640u, 4278224735u, 4278224775u, 4278224815u, 4278224855u, 4278224895u, 4278234880u, 4278234975u, 4278235015u, 4278235055u, 4278235095u, 4278235135u, 4278245120u, 4278245215u, 4278245255u, 4278245295u, 4278245335u, 4278245375u, 4278255360u, 4278255455u, 4278255495u, 4278255535u, 4278255575u, 4278255615u, 4284416000u, 4284416095u, 4284416135u, 4284416175u, 4284416215u, 4284416255u, 4284440320u, 4284440415u, 4284440455u, 4284440495u, 4284440535u, 4284440575u, 4284450560u, 4284450655u, 4284450695u, 4284450735u, 4284450775u, 4284450815u, 4284460800u, 4284460895u, 4284460935u, 4284460975u, 4284461015u, 4284461055u, 4284471040u, 4284471135u, 4284471175u, 4284471215u, 4284471255u, 4284471295u, 4284481280u, 4284481375u, 4284481415u, 4284481455u, 4284481495u, 4284481535u, 4287037440u, 4287037535u, 4287037575u, 4287037615u, 4287037655u, 4287037695u, 4287061760u, 4287061855u, 4287061895u, 4287061935u, 4287061975u, 4287062015u, 4287072000u, 4287072095u, 4287072135u, 4287072175u, 4287072215u, 4287072255u, 4287082240u, 4287082335u, 4287082375u, 4287082415u, 4287082455u, 4287082495u, 4287092480u, 4287092575u, 4287092615u, 4287092655u, 4287092695u, 4287092735u, 4287102720u, 4287102815u, 4287102855u, 4287102895u, 4287102935u, 4287102975u, 4289658880u, 4289658975u, 4289659015u, 4289659055u, 4289659095u, 4289659135u, 4289683200u, 4289683295u, 4289683335u, 4289683375u, 4289683415u, 4289683455u, 4289693440u, 4289693535u, 4289693575u, 4289693615u, 4289693655u, 4289693695u, 4289703680u, 4289703775u, 4289703815u, 4289703855u, 4289703895u, 4289703935u, 4289713920u, 4289714015u, 4289714055u, 4289714095u, 4289714135u, 4289714175u, 4289724160u, 4289724255u, 4289724295u, 4289724335u, 4289724375u, 4289724415u, 4292280320u, 4292280415u, 4292280455u, 4292280495u, 4292280535u, 4292280575u, 4292304640u, 4292304735u, 4292304775u, 4292304815u, 4292304855u, 4292304895u, 4292314880u, 4292314975u, 4292315015u, 4292315055u, 4292315095u, 4292315135u, 4292325120u, 4292325215u, 4292325255u, 4292325295u, 4292325335u, 4292325375u, 4292335360u, 4292335455u, 4292335495u, 4292335535u, 4292335575u, 4292335615u, 4292345600u, 4292345695u, 4292345735u, 4292345775u, 4292345815u, 4292345855u, 4294901760u, 4294901855u, 4294901895u, 4294901935u, 4294901975u, 4294902015u, 4294926080u, 4294926175u, 4294926215u, 4294926255u, 4294926295u, 4294926335u, 4294936320u, 4294936415u, 4294936455u, 4294936495u, 4294936535u, 4294936575u, 4294946560u, 4294946655u, 4294946695u, 4294946735u, 4294946775u, 4294946815u, 4294956800u, 4294956895u, 4294956935u, 4294956975u, 4294957015u, 4294957055u, 4294967040u, 4294967135u, 4294967175u, 4294967215u, 4294967255u, 4294967295u, 4278716424u, 4279374354u, 4280032284u, 4280690214u, 4281348144u, 4282006074u, 4282664004u, 4283321934u, 4283979864u, 4284637794u, 4285295724u, 4285953654u, 4286611584u, 4287269514u, 4287927444u, 4288585374u, 4289243304u, 4289901234u, 4290559164u, 4291217094u, 4291875024u, 4292532954u, 4293190884u, 4293848814u};
			pickColors = new uint[] {4278190080u, 4278190250u, 4278233600u, 4278233770u, 4289331200u, 4289331370u, 4289374720u, 4289374890u, 4283782485u, 4283782655u, 4283826005u, 4283826175u, 4294923605u, 4294923775u, 4294967125u, 4294967295u, 4278190080u, 4278190175u, 4278190215u, 4278190255u, 4278190295u, 4278190335u, 4278214400u, 4278214495u, 4278214535u, 4278214575u, 4278214615u, 4278214655u, 4278224640u, 4278224735u, 4278224775u, 4278224815u, 4278224855u, 4278224895u, 4278234880u, 4278234975u, 4278235015u, 4278235055u, 4278235095u, 4278235135u, 4278245120u, 4278245215u, 4278245255u, 4278245295u, 4278245335u, 4278245375u, 4278255360u, 4278255455u, 4278255495u, 4278255535u, 4278255575u, 4278255615u, 4284416000u, 4284416095u, 4284416135u, 4284416175u, 4284416215u, 4284416255u, 4284440320u, 4284440415u, 4284440455u, 4284440495u, 4284440535u, 4284440575u, 4284450560u, 4284450655u, 4284450695u, 4284450735u, 4284450775u, 4284450815u, 4284460800u, 4284460895u, 4284460935u, 4284460975u, 4284461015u, 4284461055u, 4284471040u, 4284471135u, 4284471175u, 4284471215u, 4284471255u, 4284471295u, 4284481280u, 4284481375u, 4284481415u, 4284481455u, 4284481495u, 4284481535u, 4287037440u, 4287037535u, 4287037575u, 4287037615u, 4287037655u, 4287037695u, 4287061760u, 4287061855u, 4287061895u, 4287061935u, 4287061975u, 4287062015u, 4287072000u, 4287072095u, 4287072135u, 4287072175u, 4287072215u, 4287072255u, 4287082240u, 4287082335u, 4287082375u, 4287082415u, 4287082455u, 4287082495u, 4287092480u, 4287092575u, 4287092615u, 4287092655u, 4287092695u, 4287092735u, 4287102720u, 4287102815u, 4287102855u, 4287102895u, 4287102935u, 4287102975u, 4289658880u, 4289658975u, 4289659015u, 4289659055u, 4289659095u, 4289659135u, 4289683200u, 4289683295u, 4289683335u, 4289683375u, 4289683415u, 4289683455u, 4289693440u, 4289693535u, 4289693575u, 4289693615u, 4289693655u, 4289693695u, 4289703680u, 4289703775u, 4289703815u, 4289703855u, 4289703895u, 4289703935u, 4289713920u, 4289714015u, 4289714055u, 4289714095u, 4289714135u, 4289714175u, 4289724160u, 4289724255u, 4289724295u, 4289724335u, 4289724375u, 4289724415u, 4292280320u, 4292280415u, 4292280455u, 4292280495u, 4292280535u, 4292280575u, 4292304640u, 4292304735u, 4292304775u, 4292304815u, 4292304855u, 4292304895u, 4292314880u, 4292314975u, 4292315015u, 4292315055u, 4292315095u, 4292315135u, 4292325120u, 4292325215u, 4292325255u, 4292325295u, 4292325335u, 4292325375u, 4292335360u, 4292335455u, 4292335495u, 4292335535u, 4292335575u, 4292335615u, 4292345600u, 4292345695u, 4292345735u, 4292345775u, 4292345815u, 4292345855u, 4294901760u, 4294901855u, 4294901895u, 4294901935u, 4294901975u, 4294902015u, 4294926080u, 4294926175u, 4294926215u, 4294926255u, 4294926295u, 4294926335u, 4294936320u, 4294936415u, 4294936455u, 4294936495u, 4294936535u, 4294936575u, 4294946560u, 4294946655u, 4294946695u, 4294946735u, 4294946775u, 4294946815u, 4294956800u, 4294956895u, 4294956935u, 4294956975u, 4294957015u, 4294957055u, 4294967040u, 4294967135u, 4294967175u, 4294967215u, 4294967255u, 4294967295u, 4278716424u, 4279374354u, 4280032284u, 4280690214u, 4281348144u, 4282006074u, 4282664004u, 4283321934u, 4283979864u, 4284637794u, 4285295724u, 4285953654u, 4286611584u, 4287269514u, 4287927444u, 4288585374u, 4289243304u, 4289901234u, 4290559164u, 4291217094u, 4291875024u, 4292532954u, 4293190884u, 4293848814u};
			ansiColors = new uint[] {4278190080u, 4290445312u, 4278237952u, 4290493184u, 4278190267u, 4290445499u, 4278238139u, 4290493371u, 4283782485u, 4294923605u, 4283826005u, 4294967125u, 4283782655u, 4294923775u, 4283826175u, 4294967295u, 4278190080u, 4278190175u, 4278190215u, 4278190255u, 4278190295u, 4278190335u, 4278214400u, 4278214495u, 4278214535u, 4278214575u, 4278214615u, 4278214655u, 4278224640u, 4278224735u, 4278224775u, 4278224815u, 4278224855u, 4278224895u, 4278234880u, 4278234975u, 4278235015u, 4278235055u, 4278235095u, 4278235135u, 4278245120u, 4278245215u, 4278245255u, 4278245295u, 4278245335u, 4278245375u, 4278255360u, 4278255455u, 4278255495u, 4278255535u, 4278255575u, 4278255615u, 4284416000u, 4284416095u, 4284416135u, 4284416175u, 4284416215u, 4284416255u, 4284440320u, 4284440415u, 4284440455u, 4284440495u, 4284440535u, 4284440575u, 4284450560u, 4284450655u, 4284450695u, 4284450735u, 4284450775u, 4284450815u, 4284460800u, 4284460895u, 4284460935u, 4284460975u, 4284461015u, 4284461055u, 4284471040u, 4284471135u, 4284471175u, 4284471215u, 4284471255u, 4284471295u, 4284481280u, 4284481375u, 4284481415u, 4284481455u, 4284481495u, 4284481535u, 4287037440u, 4287037535u, 4287037575u, 4287037615u, 4287037655u, 4287037695u, 4287061760u, 4287061855u, 4287061895u, 4287061935u, 4287061975u, 4287062015u, 4287072000u, 4287072095u, 4287072135u, 4287072175u, 4287072215u, 4287072255u, 4287082240u, 4287082335u, 4287082375u, 4287082415u, 4287082455u, 4287082495u, 4287092480u, 4287092575u, 4287092615u, 4287092655u, 4287092695u, 4287092735u, 4287102720u, 4287102815u, 4287102855u, 4287102895u, 4287102935u, 4287102975u, 4289658880u, 4289658975u, 4289659015u, 4289659055u, 4289659095u, 4289659135u, 4289683200u, 4289683295u, 4289683335u, 4289683375u, 4289683415u, 4289683455u, 4289693440u, 4289693535u, 4289693575u, 4289693615u, 4289693655u, 4289693695u, 4289703680u, 4289703775u, 4289703815u, 4289703855u, 4289703895u, 4289703935u, 4289713920u, 4289714015u, 4289714055u, 4289714095u, 4289714135u, 4289714175u, 4289724160u, 4289724255u, 4289724295u, 4289724335u, 4289724375u, 4289724415u, 4292280320u, 4292280415u, 4292280455u, 4292280495u, 4292280535u, 4292280575u, 4292304640u, 4292304735u, 4292304775u, 4292304815u, 4292304855u, 4292304895u, 4292314880u, 4292314975u, 4292315015u, 4292315055u, 4292315095u, 4292315135u, 4292325120u, 4292325215u, 4292325255u, 4292325295u, 4292325335u, 4292325375u, 4292335360u, 4292335455u, 4292335495u, 4292335535u, 4292335575u, 4292335615u, 4292345600u, 4292345695u, 4292345735u, 4292345775u, 4292345815u, 4292345855u, 4294901760u, 4294901855u, 4294901895u, 4294901935u, 4294901975u, 4294902015u, 4294926080u, 4294926175u, 4294926215u, 4294926255u, 4294926295u, 4294926335u, 4294936320u, 4294936415u, 4294936455u, 4294936495u, 4294936535u, 4294936575u, 4294946560u, 4294946655u, 4294946695u, 4294946735u, 4294946775u, 4294946815u, 4294956800u, 4294956895u, 4294956935u, 4294956975u, 4294957015u, 4294957055u, 4294967040u, 4294967135u, 4294967175u, 4294967215u, 4294967255u, 4294967295u, 4278716424u, 4279374354u, 4280032284u, 4280690214u, 4281348144u, 4282006074u, 4282664004u, 4283321934u, 4283979864u, 4284637794u, 4285295724u, 4285953654u, 4286611584u, 4287269514u, 4287927444u, 4288585374u, 4289243304u, 4289901234u, 4290559164u, 4291217094u, 4291875024u, 4292532954u, 4293190884u, 4293848814u};
			dosColors = new uint[] {4278190080u, 4289331200u, 4278233600u, 4289352960u, 4278190250u, 4289331370u, 4278233770u, 4289374890u, 4283782485u, 4294923605u, 4283826005u, 4294967125u, 4283782655u, 4294923775u, 4283826175u, 4294967295u, 4278190080u, 4278190175u, 4278190215u, 4278190255u, 4278190295u, 4278190335u, 4278214400u, 4278214495u, 4278214535u, 4278214575u, 4278214615u, 4278214655u, 4278224640u, 4278224735u, 4278224775u, 4278224815u, 4278224855u, 4278224895u, 4278234880u, 4278234975u, 4278235015u, 4278235055u, 4278235095u, 4278235135u, 4278245120u, 4278245215u, 4278245255u, 4278245295u, 4278245335u, 4278245375u, 4278255360u, 4278255455u, 4278255495u, 4278255535u, 4278255575u, 4278255615u, 4284416000u, 4284416095u, 4284416135u, 4284416175u, 4284416215u, 4284416255u, 4284440320u, 4284440415u, 4284440455u, 4284440495u, 4284440535u, 4284440575u, 4284450560u, 4284450655u, 4284450695u, 4284450735u, 4284450775u, 4284450815u, 4284460800u, 4284460895u, 4284460935u, 4284460975u, 4284461015u, 4284461055u, 4284471040u, 4284471135u, 4284471175u, 4284471215u, 4284471255u, 4284471295u, 4284481280u, 4284481375u, 4284481415u, 4284481455u, 4284481495u, 4284481535u, 4287037440u, 4287037535u, 4287037575u, 4287037615u, 4287037655u, 4287037695u, 4287061760u, 4287061855u, 4287061895u, 4287061935u, 4287061975u, 4287062015u, 4287072000u, 4287072095u, 4287072135u, 4287072175u, 4287072215u, 4287072255u, 4287082240u, 4287082335u, 4287082375u, 4287082415u, 4287082455u, 4287082495u, 4287092480u, 4287092575u, 4287092615u, 4287092655u, 4287092695u, 4287092735u, 4287102720u, 4287102815u, 4287102855u, 4287102895u, 4287102935u, 4287102975u, 4289658880u, 4289658975u, 4289659015u, 4289659055u, 4289659095u, 4289659135u, 4289683200u, 4289683295u, 4289683335u, 4289683375u, 4289683415u, 4289683455u, 4289693440u, 4289693535u, 4289693575u, 4289693615u, 4289693655u, 4289693695u, 4289703680u, 4289703775u, 4289703815u, 4289703855u, 4289703895u, 4289703935u, 4289713920u, 4289714015u, 4289714055u, 4289714095u, 4289714135u, 4289714175u, 4289724160u, 4289724255u, 4289724295u, 4289724335u, 4289724375u, 4289724415u, 4292280320u, 4292280415u, 4292280455u, 4292280495u, 4292280535u, 4292280575u, 4292304640u, 4292304735u, 4292304775u, 4292304815u, 4292304855u, 4292304895u, 4292314880u, 4292314975u, 4292315015u, 4292315055u, 4292315095u, 4292315135u, 4292325120u, 4292325215u, 4292325255u, 4292325295u, 4292325335u, 4292325375u, 4292335360u, 4292335455u, 4292335495u, 4292335535u, 4292335575u, 4292335615u, 4292345600u, 4292345695u, 4292345735u, 4292345775u, 4292345815u, 4292345855u, 4294901760u, 4294901855u, 4294901895u, 4294901935u, 4294901975u, 4294902015u, 4294926080u, 4294926175u, 4294926215u, 4294926255u, 4294926295u, 4294926335u, 4294936320u, 4294936415u, 4294936455u, 4294936495u, 4294936535u, 4294936575u, 4294946560u, 4294946655u, 4294946695u, 4294946735u, 4294946775u, 4294946815u, 4294956800u, 4294956895u, 4294956935u, 4294956975u, 4294957015u, 4294957055u, 4294967040u, 4294967135u, 4294967175u, 4294967215u, 4294967255u, 4294967295u, 4278716424u, 4279374354u, 4280032284u, 4280690214u, 4281348144u, 4282006074u, 4282664004u, 4283321934u, 4283979864u, 4284637794u, 4285295724u, 4285953654u, 4286611584u, 4287269514u, 4287927444u, 4288585374u, 4289243304u, 4289901234u, 4290559164u, 4291217094u, 4291875024u, 4292532954u, 4293190884u, 4293848814u};
			// Passing true skips the copy, so each shared instance uses its static table directly.
			dos = new TerminalPalette(PaletteType.Dos, true);
			pick = new TerminalPalette(PaletteType.Pick, true);
			sco = new TerminalPalette(PaletteType.Sco, true);
			ansi = new TerminalPalette(PaletteType.Ansi, true);
		}
	}

	/// <summary>
	/// Gives code direct access to a terminal screen. Formatted output goes through the character
	/// parser and host, like received data, while cell reads and writes go straight to the screen's
	/// cell array and history lines.
	/// </summary>
	public class TerminalScreen
	{
	/// <summary>
	/// Takes the cursor moves, clears and area moves and performs them on the screen. Most public
	/// operations then call RedrawIfRequested or FlushAndRedraw so the display reflects the change.
	/// </summary>
	private readonly BatchingScreenHost host;
	private readonly ICellScreen terminal;
	/// <summary>
	/// Parser over the host that interprets written text, including control and escape sequences.
	/// Its replies go to a DummyChannel, so they are dropped.
	/// </summary>
	private readonly ICharacterParser processor;

	/// <summary>
	/// The stored reference was passed in as IRedrawableScreen, so this cast back succeeds.
	/// </summary>
	internal void Invalidate()
	{
		((IRedrawableScreen) terminal).Invalidate();
	}

	internal TerminalScreen(IRedrawableScreen terminal, BatchingScreenHost host)
	{
		this.terminal = terminal;
		this.host = host;
		processor = new HostCharacterParser(this.host, new TerminalScreen.DummyChannel());
	}

	/// <summary>
	/// Checks that a single position is on the visible screen (no history rows) and returns the
	/// screen width, so callers can compute flat indexes without reading it again.
	/// </summary>
	private int CheckPosition(int column, int row)
	{
		var terminalColumns = terminal.Width;
		var terminalRows = terminal.Height;
		if (column < 0 || column >= terminalColumns)
		{
			throw new ArgumentOutOfRangeException("column", column, "Argument is out of range of valid values.");
		}
		if (row < 0 || row >= terminalRows)
		{
			throw new ArgumentOutOfRangeException("row", row, "Argument is out of range of valid values.");
		}
		return terminalColumns;
	}

	/// <summary>
	/// Checks that the top-left corner is on screen and that the width-by-height block fits inside
	/// the screen edges. Zero width or height is allowed and passes.
	/// </summary>
	private int CheckArea(int column, int row, int width, int height)
	{
		var terminalColumns = CheckPosition(column, row);
		if (width < 0)
		{
			throw new ArgumentOutOfRangeException("width", width, "Argument is out of range of valid values.");
		}
		if (height < 0)
		{
			throw new ArgumentOutOfRangeException("height", height, "Argument is out of range of valid values.");
		}
		// For example, on an 80-column screen, column 70 with width 10 ends exactly at the edge
		// and passes, but width 11 throws.
		if (column + width > terminalColumns)
		{
			throw new ArgumentOutOfRangeException("width", width, "Sum of the column and width refers beyond the screen border.");
		}
		if (row + height > terminal.Height)
		{
			throw new ArgumentOutOfRangeException("height", height, "Sum of the row and height refers beyond the screen border.");
		}
		return terminalColumns;
	}

	public void Clear()
	{
		host.Clear(ScreenClearMode.Screen);
		host.RedrawIfRequested();
	}

	/// <summary>
	/// With true, history is cleared along with the visible screen; with false this matches
	/// Clear().
	/// </summary>
	public void Clear(bool clearHistory)
	{
		var mode = clearHistory ? ScreenClearMode.ScreenAndHistory : ScreenClearMode.Screen;
		host.Clear(mode);
		host.RedrawIfRequested();
	}

	/// <summary>
	/// History lines may be shorter than the screen. A column past the stored end reads as a blank
	/// cell with background 0 and foreground 7, without changing the line.
	/// </summary>
	private TerminalCell GetHistoryCell(int column, int historyRow)
	{
		var cells = terminal.GetHistoryLine(historyRow);
		if (column < cells.Length)
		{
			return cells[column];
		}
		return new TerminalCell()
		{
			Character = ' ',
			BackColor = 0,
			ForeColor = 0x7
		};
	}

	/// <summary>
	/// If the column lies past the stored line, the line is lengthened to column + 1 cells. The new
	/// cells are blank with background 0 and foreground 7, and the longer array is stored back with
	/// SetHistoryLine.
	/// </summary>
	private void SetHistoryCell(int column, int historyRow, TerminalCell cell)
	{
		var cells = terminal.GetHistoryLine(historyRow);
		if (column < cells.Length)
		{
			cells[column] = cell;
			return;
		}
		// For example, a 10-cell history line written at column 14 becomes 15 cells: cells 10-13
		// are padded blanks and cell 14 holds the new cell.
		var extended = new TerminalCell[column + 1];
		Array.Copy(cells, 0, extended, 0, cells.Length);
		for (var i = cells.Length;i < extended.Length;i++)
		{
			extended[i].Character = ' ';
			extended[i].BackColor = 0;
			extended[i].ForeColor = 0x7;
		}
		extended[column] = cell;
		terminal.SetHistoryLine(historyRow, extended);
	}

	public TerminalCell GetCell(int column, int row)
	{
		var c = CheckHistoryArea(column, row, 1, 1);
		if (row < 0)
		{
			return GetHistoryCell(column, -row - 1);
		}
		// Row-major index: on an 80-column screen, column 5 of row 2 is cell 2 * 80 + 5 = 165.
		return terminal.Cells[(row * c) + column];
	}

	/// <summary>
	/// Unlike GetCell, this only accepts visible rows, because CheckArea rejects negative rows. It
	/// copies the block row by row into a new region.
	/// </summary>
	public TerminalScreenRegion GetRegion(int column, int row, int width, int height)
	{
		var c = CheckArea(column, row, width, height);
		var d = new TerminalScreenRegion(width, height);
		for (var i = 0;i < height;i++)
		{
			// Each pass copies one screen row's width cells into the region's row i. The source
			// starts at (row + i) * screenWidth + column and the target at i * width.
			Array.Copy(terminal.Cells, ((row + i) * c) + column, d.Cells, i * width, width);
		}
		return d;
	}

	/// <summary>
	/// Returns one string per requested row, each width characters long for visible rows. The rows
	/// may run from history into the visible screen.
	/// </summary>
	public string[] GetRegionText(int column, int row, int width, int height)
	{
		var columns = CheckHistoryArea(column, row, width, height);
		var sb = new StringBuilder();
		var lines = new string[height];
		for (var line = row;line < row + height;line++)
		{
			// Stays null for visible rows; it is only fetched for negative rows.
			TerminalCell[] historyCells = null;
			if (line < 0)
			{
				historyCells = terminal.GetHistoryLine(-line - 1);
			}
			// Reuses one builder for all rows by resetting its length for each line.
			sb.Length = 0;
			for (var col = column;col < column + width;col++)
			{
				if (line >= 0)
				{
					sb.Append(terminal.Cells[(line * columns) + col].Character);
					continue;
				}
				// If a history line comes back null, the loop stops at once, and that row's text
				// is an empty string.
				if (historyCells == null)
				{
					break;
				}
				if (col < historyCells.Length)
				{
					sb.Append(historyCells[col].Character);
					continue;
				}
				// History lines shorter than the requested span are padded with spaces, so the
				// row's text stays width characters long.
				sb.Append(' ');
			}
			// Indexes are relative to the first requested row, so lines[0] is always row "row",
			// even when that row is negative.
			lines[line - row] = sb.ToString();
		}
		return lines;
	}

	/// <summary>
	/// Same checks as CheckArea, but rows may reach back to -HistoryLength. For example, with 100
	/// history lines, row -100 is accepted and -101 throws. The bottom edge is still the visible
	/// screen height.
	/// </summary>
	private int CheckHistoryArea(int column, int row, int width, int height)
	{
		var terminalColumns = terminal.Width;
		var terminalRows = terminal.Height;
		if (column < 0 || column >= terminalColumns)
		{
			throw new ArgumentOutOfRangeException("column", column, "Argument is out of range of valid values.");
		}
		if (row >= terminalRows)
		{
			throw new ArgumentOutOfRangeException("row", row, "Argument is out of range of valid values.");
		}
		if (width < 0)
		{
			throw new ArgumentOutOfRangeException("width", width, "Argument is out of range of valid values.");
		}
		if (height < 0)
		{
			throw new ArgumentOutOfRangeException("height", height, "Argument is out of range of valid values.");
		}
		if (row < -terminal.HistoryLength)
		{
			throw new ArgumentOutOfRangeException("row", row, "Argument is out of range of valid values.");
		}
		if (column + width > terminalColumns)
		{
			throw new ArgumentOutOfRangeException("width", width, "Sum of the column and width refers beyond the screen border.");
		}
		if (row + height > terminal.Height)
		{
			throw new ArgumentOutOfRangeException("height", height, "Sum of the row and height refers beyond the screen border.");
		}
		return terminalColumns;
	}

	/// <summary>
	/// Both the source and target blocks must lie wholly on the visible screen. The two blocks may
	/// overlap; the host's MoveArea handles the actual move.
	/// </summary>
	public void MoveBufferArea(int sourceLeft, int sourceTop, int sourceWidth, int sourceHeight, int targetLeft, int targetTop)
	{
		CheckArea(sourceLeft, sourceTop, sourceWidth, sourceHeight);
		CheckArea(targetLeft, targetTop, sourceWidth, sourceHeight);
		host.MoveArea(sourceLeft, sourceTop, sourceWidth, sourceHeight, targetLeft, targetTop);
		host.RedrawIfRequested();
	}

	/// <summary>
	/// Writes a cell directly, without the parser or a redraw, and accepts history rows like
	/// GetCell.
	/// </summary>
	public void SetCell(int column, int row, TerminalCell cell)
	{
		var terminalColumns = CheckHistoryArea(column, row, 1, 1);
		var ch = cell.Character;
		// Characters below 32, 127, 132-151 and 155-159 are stored as a space, so no such
		// character is written into a cell. Other codes, such as 128-131 and 152-154, are stored
		// as given.
		if (ch < 32 || ch == 127 || (ch >= 132 && ch <= 151) || (ch >= 155 && ch <= 159))
		{
			cell.Character = ' ';
		}
		if (row < 0)
		{
			// Writing to a history row may lengthen that history line; see SetHistoryCell.
			SetHistoryCell(column, -row - 1, cell);
		}
		else
		{
			terminal.Cells[(row * terminalColumns) + column] = cell;
		}
	}

	/// <summary>
	/// Only visible positions are accepted; history rows throw.
	/// </summary>
	public void SetCursorPosition(int column, int row)
	{
		CheckPosition(column, row);
		host.SetCursorPosition(column, row);
		host.RedrawIfRequested();
	}

	/// <summary>
	/// Passes the settings to the parser, which changes how later Write calls are interpreted.
	/// </summary>
	internal void SetParserState(TerminalSettings options)
	{
		processor.Options = options;
	}

	// TerminalControl's names: the settings, and a clear with the history
	internal void ApplySettings(TerminalSettings options)
	{
		SetParserState(options);
	}

	public void ClearAll()
	{
		Clear(true);
	}

	/// <summary>
	/// Null writes nothing and does not redraw. Any other string, empty included, goes through
	/// WriteCore.
	/// </summary>
	public void Write(string value)
	{
		if (value == null)
		{
			return;
		}
		var sb = new StringBuilder(value);
		WriteCore(sb);
	}

	/// <summary>
	/// Each character is passed to the parser in order, so escape sequences split across characters
	/// are still put together. The host is flushed and redrawn once, after the whole string.
	/// </summary>
	private void WriteCore(StringBuilder sb)
	{
		for (var i = 0;i < sb.Length;i++)
		{
			processor.Process(sb[i]);
		}
		host.FlushAndRedraw();
	}

	/// <summary>
	/// Null writes nothing; any other value is written as its ToString result.
	/// </summary>
	public void Write(object value)
	{
		if (value != null)
		{
			Write(value.ToString());
		}
	}

	/// <summary>
	/// Formats with the current culture, so numbers and dates follow the calling thread's settings.
	/// </summary>
	public void Write(string format, params object[] args)
	{
		if (format == null)
			throw new ArgumentNullException("format");
		if (args == null)
			throw new ArgumentNullException("args");
		Write(string.Format(CultureInfo.CurrentCulture, format, args));
	}

	public void WriteLine()
	{
		WriteLine("");
	}

	/// <summary>
	/// Appends CR then LF, so the parser moves to the start of the next line. A null value gives
	/// just the line break, as WriteLine() does.
	/// </summary>
	public void WriteLine(string value)
	{
		var sb = new StringBuilder();
		if (value != null)
		{
			sb.Append(value);
		}
		sb.Append("\r\n");
		WriteCore(sb);
	}

	/// <summary>
	/// Unlike Write(object), a null value still writes a line break.
	/// </summary>
	public void WriteLine(object value)
	{
		if (value == null)
		{
			WriteLine();
		}
		else
		{
			WriteLine(value.ToString());
		}
	}

	public void WriteLine(string format, params object[] args)
	{
		if (format == null)
			throw new ArgumentNullException("format");
		if (args == null)
			throw new ArgumentNullException("args");
		WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
	}

	public int Columns { get { return terminal.Width; } }

	/// <summary>
	/// Reads the host cursor column first, then runs any redraw that is pending.
	/// </summary>
	public int CursorLeft { get { var posX = host.CursorLeft;host.RedrawIfRequested();return posX; } }

	public int CursorTop { get { var posY = host.CursorTop;host.RedrawIfRequested();return posY; } }

	public int Rows { get { return terminal.Height; } }

		/// <summary>
		/// Output channel that drops everything sent to it and reports itself bound and connected.
		/// </summary>
		private class DummyChannel : IOutputChannel
		{
			void IOutputChannel.Flush()
			{
			}

			void IOutputChannel.Send(string text)
			{
			}

			void IOutputChannel.Send(byte[] buffer, int offset, int count)
			{
			}

			void IOutputChannel.SendBreak(int count)
			{
			}

			bool IOutputChannel.IsBound { get { return true; } }

			bool IOutputChannel.IsConnected { get { return true; } }
		}
	}

	/// <summary>
	/// A width-by-height block of cells stored row-major, as returned by TerminalScreen.GetRegion.
	/// </summary>
	[Serializable]
	public class TerminalScreenRegion
	{
	private TerminalCell[] cells;
	private int height;
	private int width;

	/// <summary>
	/// A zero width or height gives an empty cell array.
	/// </summary>
	internal TerminalScreenRegion(int width, int height)
	{
		this.width = width;
		this.height = height;
		cells = new TerminalCell[width * height];
	}

	/// <summary>
	/// Positions are relative to the region's own top-left corner, not to the screen.
	/// </summary>
	private void CheckPosition(int column, int row)
	{
		if (column < 0 || column >= width)
		{
			throw new ArgumentOutOfRangeException("column", column, "Argument is out of range of valid values.");
		}
		if (row < 0 || row >= height)
		{
			throw new ArgumentOutOfRangeException("row", row, "Argument is out of range of valid values.");
		}
	}

	public TerminalCell GetCell(int column, int row)
	{
		CheckPosition(column, row);
		// Row-major index: in a region 10 cells wide, column 3 of row 2 is cell 23.
		return cells[(row * width) + column];
	}

	/// <summary>
	/// TerminalScreen.GetRegion fills this array directly.
	/// </summary>
	internal TerminalCell[] Cells { get { return cells; } }

	public int Height { get { return height; } }

	public TerminalCell this[int column, int row] { get { return GetCell(column, row); } }

	public int Width { get { return width; } }
	}

}

/// <summary>
/// Only the static field is used; the private constructor means no instances can be created.
/// </summary>
class FormatProviders
{
	private FormatProviders()
	{
	}

	/// <summary>
	/// Read once, when the type is first used, so later changes to the current culture are not
	/// reflected here.
	/// </summary>
	public static readonly IFormatProvider Current = CultureInfo.CurrentCulture;
}

static class PointHelper
{
	/// <summary>
	/// Returns a new point moved by the size; for example, (3, 4) offset by (10, 20) gives (13,
	/// 24).
	/// </summary>
	public static Point Offset(Point point, Size size)
	{
		return new Point(point.X + size.Width, point.Y + size.Height);
	}
}

#pragma warning restore 1591
