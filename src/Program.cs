using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Pizzarian
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			// The using block disposes the game once Run returns, releasing its resources.
			using(TheGame game=new TheGame())
			{
				game.Run();
			}
		}
	}
}
