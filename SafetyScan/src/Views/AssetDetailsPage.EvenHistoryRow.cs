/*
 * Builds one history row as a light-gray grid: four bound text labels stacked in column 0, an
 * arrow image beside them in column 1, and a one-unit line underneath. Tapping the row runs
 * SetHistoryItemCommand, read from the binding context of the first AssetDetailsPage in
 * parentValues. Label styles come from FindStyle, which searches parentValues and then the
 * application resources.
 */
using SafetyScan.LocalizationResources;
using SafetyScan.ViewModels;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyScan.Views
{
    public partial class AssetDetailsPage : ContentPage
    {
        private sealed partial class EvenHistoryRow
        {
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    BackgroundColor = Color.LightGray
                };

                var tapGesture = new TapGestureRecognizer();
                // The binding source is the page, not the row, so the path reads the command from
                // the page's view model rather than from the row's item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SetHistoryItemCommand", source: parentValues.OfType<AssetDetailsPage>().FirstOrDefault()));
                // The "." path passes the row's whole bound item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                // The fifth row is fixed at one unit high and holds only the separator.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Column 0 takes the remaining width, and the Auto column is sized to the arrow
                // image.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var inspectionDateLabel = new Label();
                // The resource string is used as the format, so the bound value is substituted at
                // its {0} placeholder.
                inspectionDateLabel.SetBinding(Label.TextProperty, new Binding("InspectionDate", stringFormat: AppResources.LblTextInspectionDate));
                inspectionDateLabel.Style = FindStyle("ValueLabelStyle");
                // With no row or column set, this label sits in row 0, column 0.
                grid.Children.Add(inspectionDateLabel);

                var inspectorLabel = new Label();
                Grid.SetRow(inspectorLabel, 1);
                inspectorLabel.SetBinding(Label.TextProperty, new Binding("Inspector", stringFormat: AppResources.LblTextInspector));
                inspectorLabel.Style = FindStyle("ValueLabelStyle");
                grid.Children.Add(inspectorLabel);

                var monitorLabel = new Label();
                Grid.SetRow(monitorLabel, 2);
                monitorLabel.SetBinding(Label.TextProperty, new Binding("Monitor", stringFormat: AppResources.LblTextGridMonitor));
                monitorLabel.Style = FindStyle("ValueLabelStyle");
                grid.Children.Add(monitorLabel);

                var failedLabel = new Label();
                Grid.SetRow(failedLabel, 3);
                failedLabel.SetBinding(Label.TextProperty, new Binding("Failed", stringFormat: AppResources.LblTextGridFailed));
                failedLabel.Style = FindStyle("ValueLabelStyle");
                grid.Children.Add(failedLabel);

                var arrowImage = new Image
                {
                    Source = ImageSource.FromFile("ItemSelectArrow.png"),
                    HeightRequest = 20,
                    Margin = new Thickness(0, 0, 10, 0),
                    Opacity = 0.5
                };
                Grid.SetColumn(arrowImage, 1);
                // The arrow spans the four text rows, keeping it level with the labels and off the
                // separator row.
                Grid.SetRowSpan(arrowImage, 4);
                grid.Children.Add(arrowImage);

                var separator = new Xamarin.Forms.Shapes.Line
                {
                    Stroke = new SolidColorBrush(Color.Gray),
                    BackgroundColor = Color.Gray,
                    HeightRequest = 1,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(separator, 4);
                // The separator spans both columns so it runs under the arrow too.
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);

                return grid;
            }

            /// <summary>
            /// Returns the first match by key. A match that is not a Style yields null without
            /// searching further, and null is also returned when nothing matches.
            /// </summary>
            private Style FindStyle(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value as Style;
                }

                // Application resources are checked only after every element in parentValues has
                // been checked.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue as Style;

                return null;
            }
        }
    }
}
