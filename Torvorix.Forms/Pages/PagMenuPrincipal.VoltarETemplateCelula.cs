/*
 * Handles the main tabbed menu's back button by handing off to App.NavigationFinish, and builds,
 * in code, a menu-item cell: a fixed-size icon beside a title, both bound to the item's
 * properties.
 */
using Torvorix.Forms.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torvorix.Forms.Pages
{
	public partial class PagMenuPrincipal : TabbedPage
	{
		public void OnVoltarClicked(object sender, EventArgs e)
		{
			App.NavigationFinish();
		}

		private sealed class MenuItemCellTemplate
		{
			/// <summary>
			/// Builds a fresh ViewCell on each call but returns it typed as object, so callers must
			/// cast it.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var grid = new Grid
				{
					Padding = new Thickness(20, 18)
				};
				// The 29-unit column and row make a 29x29 square, and Aspect.Fill stretches the
				// icon to fill it.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(29) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(29) });

				var icone = new Image
				{
					Aspect = Aspect.Fill
				};
				Grid.SetRow(icone, 0);
				Grid.SetColumn(icone, 0);
				icone.SetBinding(Image.SourceProperty, new Binding("Icone"));
				grid.Children.Add(icone);

				var titulo = new Label
				{
					FontSize = 16,
					VerticalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(30, 0, 0, 0)
				};
				Grid.SetRow(titulo, 0);
				Grid.SetColumn(titulo, 1);
				titulo.SetBinding(Label.TextProperty, new Binding("Titulo"));
				// Uses a dynamic resource, so the title colour follows runtime changes to
				// "menuTextoCor".
				titulo.SetDynamicResource(Label.TextColorProperty, "menuTextoCor");
				grid.Children.Add(titulo);

				return new ViewCell
				{
					View = grid
				};
			}
		}
	}
}
