/*
 * Lists the photos stored for one user on one day and lets the user add more with the camera or
 * from the gallery. OnApplyParameters must set the user id and date before OnNavigatedTo loads the
 * photos. Adding a photo saves a database record that holds only the file's path and then reloads
 * the whole list. On reload, records are ordered newest first and any whose file no longer exists
 * on disk are skipped.
 */
namespace RenriRen.Shared.Area.ParentAndStudent.ViewModel;

public class DayPhotosViewModel : BasePageViewModel
{
    #region Commands

    public ICommand TakePhotoCommand
    {
        get; private set;
    }

    public ICommand PickPhotoCommand
    {
        get; private set;
    }

    public ICommand SelectedPhotoCommand
    {
        get; private set;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Both are set only from the navigation parameters; they are the key used to save and query
    /// photo records.
    /// </summary>
    private string UserID;
    private DateTime Date;

    #endregion

    #region Services

    private readonly IDayPhotoDatabaseServices DayPhotoDatabaseServices;
    private readonly IImageService ImageService;

    #endregion

    #region Properties

    ObservableRangeCollection<ImageSource> _Photos;
    public ObservableRangeCollection<ImageSource> Photos
    {
        get => _Photos;
        set
        {
            SetProperty(ref _Photos, value);
        }
    }

    #endregion

    public DayPhotosViewModel(IDependencyObj dependencyObj,
                              IDayPhotoDatabaseServices dayPhotoDatabaseServices,
                              IImageService imageService) : base(dependencyObj)
    {
        Photos = new ObservableRangeCollection<ImageSource>();

        DayPhotoDatabaseServices = dayPhotoDatabaseServices;
        ImageService = imageService;

        TakePhotoCommand = new AsyncCommand(TakePhotoAsync);
        PickPhotoCommand = new AsyncCommand(PickPhotoAsync);
        SelectedPhotoCommand = new AsyncCommand<object>(SelectedPhotoAsync);
    }

    async Task SelectedPhotoAsync(object args)
    {
        // The command parameter must be an ImageSource, or the cast throws.
        var photo = (ImageSource)args;
        await NavigationService.NavigateToPopupAsync<PopupContentView>(new PopupViewParameter(PopupContentType.Photo, String.Empty, String.Empty, photo)).ConfigureAwait(false);
    }

    async Task PickPhotoAsync()
    {
        // A null result means the user cancelled the picker, so nothing is saved.
        var photo = await MediaPicker.PickPhotoAsync(null);
        if (photo == null) return;

        // Only the time-stripped date is stored, so every photo taken that day shares one key with
        // the query in LoadMediaAssets.
        await DayPhotoDatabaseServices.SaveDayPhotoAsync(new Shared.Models.Database.DayPhotoDbModel
        {
            UserName = UserID,
            Date = Date.Date,
            Path = photo.FullPath
        });

        await LoadMediaAssets();
    }

    async Task TakePhotoAsync()
    {
        // The continuation stays on the UI thread, where the reload below clears and fills the
        // bound collection.
        var photo = await ImageService.CapturePhotoAsync(null);
        if (photo == null) return;

        await DayPhotoDatabaseServices.SaveDayPhotoAsync(new Shared.Models.Database.DayPhotoDbModel
        {
            UserName = UserID,
            Date = Date.Date,
            Path = photo.FullPath
        });

        await LoadMediaAssets();
    }



    public override void OnApplyParameters(IParameters? parameters)
    {
        base.OnApplyParameters(parameters);

        if (parameters == null)
        {
            return;
        }

        var param = (DayPhotoParameter)parameters;
        UserID = param.UserId;
        Date = param.Date;
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        AsyncRunner.Run(LoadMediaAssets());
    }

    private async Task LoadMediaAssets()
    {
        // Runs under the busy state; the collection is emptied first so a reload replaces the list
        // instead of appending to it.
        await SetBusyAsync(async () =>
        {
            Photos.Clear();

            foreach (var photo in (await DayPhotoDatabaseServices.GetAllPhotosAsync(UserID, Date.Date)).OrderByDescending(x => x.Date).ToList())
            {
                // Records whose file has been deleted stay in the database but are not shown.
                if (File.Exists(photo.Path))
                {
                    Photos.Add(ImageSource.FromFile(photo.Path));
                }
            }

        });
    }
}
