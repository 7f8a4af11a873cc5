/*
 * Builds one history row in code: a white grid of four bound labels, an arrow image beside them
 * and a separator line, with a tap that runs a command found through the parent values.
 * LoadDataTemplate makes a new grid on each call and uses FindStyle, which searches the same
 * parentValues for named styles before falling back to application resources. Every label binding
 * reads from the row's own binding context, so each row shows the item it is given.
 */
namespace SafetyScan.Views {
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Shapes;
    using SafetyScan.LocalizationResources;
    
    
    public partial class AssetDetailsPage : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class UnevenHistoryRow {
            
            internal object LoadDataTemplate() {
                var grid = new Grid {
                    RowSpacing = 0d,
                    BackgroundColor = Color.White
                };

                // Takes the first parent Element whose name lookup resolves "this"; if no parent
                // resolves it, pageReference is null.
                object pageReference = parentValues
                    .OfType<Element>()
                    .Select(element => element.FindByName<object>("this"))
                    .FirstOrDefault(found => found != null);

                var tapGesture = new TapGestureRecognizer();
                // The path goes through the found object's BindingContext, so the command is read
                // from that context rather than from the row item, while the "." parameter binding
                // passes the whole row item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SetHistoryItemCommand", source: pageReference));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                // Rows 0 to 3 hold the labels at default height, and row 4 is fixed at one unit
                // for the separator; column 0 takes the remaining width and column 1 sizes to the
                // arrow.
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var inspectionDateLabel = new Label();
                // The localized resource string is the format, so the value appears only where
                // that string has a placeholder such as {0}.
                inspectionDateLabel.SetBinding(Label.TextProperty, new Binding("InspectionDate", stringFormat: AppResources.LblTextInspectionDate));
                // FindStyle returns null when no key matches, which leaves the label with its
                // default look.
                inspectionDateLabel.Style = FindStyle("ValueLabelStyle");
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

                var arrowImage = new Image {
                    Source = ImageSource.FromFile("ItemSelectArrow.png"),
                    HeightRequest = 20d,
                    Margin = new Thickness(0d, 0d, 10d, 0d),
                    Opacity = 0.5
                };
                Grid.SetColumn(arrowImage, 1);
                // Spanning rows 0 to 3 keeps the arrow beside all four labels and out of the
                // separator row.
                Grid.SetRowSpan(arrowImage, 4);
                grid.Children.Add(arrowImage);

                var separatorLine = new Line {
                    Stroke = new SolidColorBrush(Color.Gray),
                    BackgroundColor = Color.Gray,
                    HeightRequest = 1d,
                    WidthRequest = 100d,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(separatorLine, 4);
                // Spanning both columns runs the line under the text and the arrow.
                Grid.SetColumnSpan(separatorLine, 2);
                grid.Children.Add(separatorLine);

                return grid;
            }

            /// <summary>
            /// Earlier parentValues entries win over later ones and over application resources.
            /// Entries with null Resources are skipped. A hit that is not a Style returns null and
            /// does not continue the search.
            /// </summary>
            private Style FindStyle(string key) {
                foreach (object parent in parentValues) {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        return value as Style;
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue as Style;
                return null;
            }
        }
    }
}
