namespace GarroLor.Droid
{
	public partial class Resource
	{
		// Ícones dos pinos do mapa (drawables do projeto Android)
		public partial class Drawable
		{
			public const int custom_blue_pin = 2131165185;

			public const int custom_green_pin = 2131165186;

			public const int custom_red_pin = 2131165187;
		}
	}
}
