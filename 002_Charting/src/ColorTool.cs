using System.Windows.Media;
namespace Pelvira.Charting
{
	/// <summary>
	/// Returns semi-random pastel colors.
	/// </summary>
	public class ColorTool
	{
		static System.Random _randomColor = new System.Random();

		/// <summary>
		/// Returns a random pastel color
		/// </summary>
		public static Color GetRandomColor()
		{
			// Upper bounds are exclusive: red 70-199, green 100-224, blue 100-229.
			byte r = (byte)_randomColor.Next(70, 200);
			byte g = (byte)_randomColor.Next(100, 225);
			byte b = (byte)_randomColor.Next(100, 230);
			return Color.FromRgb(r, g, b);
		}

		/// <summary>
		/// Color used to draw a threshold line
		/// </summary>
		public static Color GetThresholdColor()
		{
			return Colors.OrangeRed;
		}

		public static Color GetCustomPaletteColor(int index)
		{
			var palette = new System.Collections.Generic.List<Color>()
			{
				Colors.Blue,
				Colors.Red,
				Colors.Green,
				Colors.DarkViolet,
				Colors.Gold,
			    Colors.Turquoise,
			};

			// Wraps over six colors: index 7 gives Red; a negative index throws.
			return palette[index % palette.Count];
		}
	}
}
