// Stand-in for the maker's Sri.Xamarin library: the PhotoPicker control (photos taken or picked through Xamarin.Essentials MediaPicker).
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    /// <summary>
    /// With UseMultiplePhotos the photos are the ImagesBytes collection: a new photo is added to
    /// it, Delete removes the one at SelectedPhotoIndex, and Update Description puts that photo
    /// back at its index (a Replace) so the owner takes DescriptionFromEditor for it. Tapping a
    /// photo selects it. Without UseMultiplePhotos the one photo is ImageBytes.
    /// </summary>
    public class PhotoPicker : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = Prop.Create<PhotoPicker, string>(nameof(HeaderText));
        public static readonly BindableProperty ImageBytesProperty = Prop.Create<PhotoPicker, byte[]>(nameof(ImageBytes), mode: BindingMode.TwoWay, changed: (x, v) => x.ShowPhotos());
        public static readonly BindableProperty ImagesBytesProperty = Prop.Create<PhotoPicker, ObservableCollection<byte[]>>(nameof(ImagesBytes), mode: BindingMode.TwoWay, changed: (x, v) => x.ShowPhotos());
        public static readonly BindableProperty UseMultiplePhotosProperty = Prop.Create<PhotoPicker, bool>(nameof(UseMultiplePhotos), changed: (x, v) => x.ShowPhotos());
        public static readonly BindableProperty SelectedPhotoIndexProperty = Prop.Create<PhotoPicker, int>(nameof(SelectedPhotoIndex), -1, BindingMode.TwoWay);
        public static readonly BindableProperty DescriptionFromEditorProperty = Prop.Create<PhotoPicker, string>(nameof(DescriptionFromEditor), mode: BindingMode.TwoWay);
        public static readonly BindableProperty ShowDescriptionInEditorProperty = Prop.Create<PhotoPicker, bool>(nameof(ShowDescriptionInEditor));
        public static readonly BindableProperty SaveCameraImagesToGalleryProperty = Prop.Create<PhotoPicker, bool>(nameof(SaveCameraImagesToGallery));

        readonly StackLayout _Photos = new StackLayout { Orientation = StackOrientation.Horizontal };

        public PhotoPicker()
        {
            BindableLayout.SetItemTemplate(_Photos, new DataTemplate(() =>
            {
                var image = new Image { HeightRequest = 100, WidthRequest = 100 };
                image.BindingContextChanged += (s, e) =>
                {
                    var bytes = image.BindingContext as byte[];
                    image.Source = bytes == null ? null : ImageSource.FromStream(() => new MemoryStream(bytes));
                };
                image.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedPhotoIndex = ImagesBytes?.IndexOf(image.BindingContext as byte[]) ?? -1) });
                return image;
            }));
            Content = new StackLayout
            {
                Children =
                {
                    new Label().Bind(Label.TextProperty, this, nameof(HeaderText)),
                    _Photos,
                    new Button { Text = "Take Photo", Command = new Command(async () => await AddPhoto(await MediaPicker.CapturePhotoAsync())) },
                    new Button { Text = "Choose Photo", Command = new Command(async () => await AddPhoto(await MediaPicker.PickPhotoAsync())) },
                    new Button { Text = "Delete Photo", Command = new Command(DeletePhoto) },
                    new Editor { AutoSize = EditorAutoSizeOption.TextChanges }
                        .Bind(Editor.TextProperty, this, nameof(DescriptionFromEditor), BindingMode.TwoWay)
                        .Bind(IsVisibleProperty, this, nameof(ShowDescriptionInEditor)),
                    new Button { Text = "Update Description", Command = new Command(UpdateDescription) }
                        .Bind(IsVisibleProperty, this, nameof(ShowDescriptionInEditor))
                }
            };
        }

        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public byte[] ImageBytes { get => (byte[])GetValue(ImageBytesProperty); set => SetValue(ImageBytesProperty, value); }
        public ObservableCollection<byte[]> ImagesBytes { get => (ObservableCollection<byte[]>)GetValue(ImagesBytesProperty); set => SetValue(ImagesBytesProperty, value); }
        public bool UseMultiplePhotos { get => (bool)GetValue(UseMultiplePhotosProperty); set => SetValue(UseMultiplePhotosProperty, value); }
        public int SelectedPhotoIndex { get => (int)GetValue(SelectedPhotoIndexProperty); set => SetValue(SelectedPhotoIndexProperty, value); }
        public string DescriptionFromEditor { get => (string)GetValue(DescriptionFromEditorProperty); set => SetValue(DescriptionFromEditorProperty, value); }
        public bool ShowDescriptionInEditor { get => (bool)GetValue(ShowDescriptionInEditorProperty); set => SetValue(ShowDescriptionInEditorProperty, value); }
        /// <summary>
        /// Kept for the callers; the device stand-in has no gallery to save to.
        /// </summary>
        public bool SaveCameraImagesToGallery { get => (bool)GetValue(SaveCameraImagesToGalleryProperty); set => SetValue(SaveCameraImagesToGalleryProperty, value); }

        bool HasSelection => UseMultiplePhotos && ImagesBytes != null && SelectedPhotoIndex >= 0 && SelectedPhotoIndex < ImagesBytes.Count;

        /// <summary>
        /// The collection itself (not a copy) is the bindable-layout source, so its changes show.
        /// </summary>
        void ShowPhotos() =>
            BindableLayout.SetItemsSource(_Photos, UseMultiplePhotos ? (System.Collections.IEnumerable)ImagesBytes : ImageBytes == null ? null : new[] { ImageBytes });

        async Task AddPhoto(FileResult file)
        {
            if (file == null) return;
            var bytes = await ReadAllBytes(file);
            if (!UseMultiplePhotos)
            {
                ImageBytes = bytes;
                return;
            }
            if (ImagesBytes == null) ImagesBytes = new ObservableCollection<byte[]>();
            ImagesBytes.Add(bytes);
        }

        static async Task<byte[]> ReadAllBytes(FileResult file)
        {
            using (var stream = await file.OpenReadAsync())
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                return memory.ToArray();
            }
        }

        void DeletePhoto()
        {
            if (!UseMultiplePhotos) ImageBytes = null;
            else if (HasSelection) ImagesBytes.RemoveAt(SelectedPhotoIndex);
        }

        void UpdateDescription()
        {
            if (HasSelection) ImagesBytes[SelectedPhotoIndex] = ImagesBytes[SelectedPhotoIndex];
        }
    }
}
