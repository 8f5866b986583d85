/*
 * Code-behind for a page that lists products sorted by name and lets the user add, edit, save,
 * cancel and delete them through a product API service, with a department picker filled from a
 * departments API service. LoadElements fills the bound Elements and Departments collections and
 * caches the department models, which ResolveDepartmentId later uses to turn a chosen department
 * name into an id before saving. Each handler holds a working scope from IsWorkingService while it
 * runs, and a failing service call ends in a toast rather than an exception. Editing state lives
 * on each ProductModel and is switched by the edit, save and cancel buttons.
 */
using System.Collections.ObjectModel;
using Cloud.Dralenex.Shared.Maui.Helpers;
using Cloud.Dralenex.Shared.Maui.Services;
using Cloud.Dralenex.Shared.Shared.Helpers;
using Groceries.App.Models;
using Groceries.App.Services;
using Maui.BindableProperty.Generator.Core;
using MauiIcons.Core;

namespace Groceries.App.Pages;

public partial class Products
{
    #region Fields

    private ProductsApiService _storage;
    private DepartmentsApiService _departmentsStorage;
    private IsWorkingService _isWorkingService;
    /// <summary>
    /// Department models from the last load, sorted by name; they are the only source for
    /// name-to-id lookups, so lookups find nothing until the first load finishes.
    /// </summary>
    private List<DepartmentModel> _departmentModels = new List<DepartmentModel>();

    #endregion

    #region Properties

    /// <summary>
    /// AutoBindable exposes this field as the bindable Elements property; LoadElements replaces the
    /// whole collection rather than clearing it.
    /// </summary>
    [AutoBindable]
    private ObservableCollection<ProductModel> _elements = new ObservableCollection<ProductModel>();

    [AutoBindable]
    private ObservableCollection<string> _departments = new ObservableCollection<string>();

    [AutoBindable]
    private Action _refreshAction;

    #endregion Properties

    #region Constructors

    public Products(
        DepartmentsApiService departments,
        ProductsApiService storage,
        IsWorkingService isWorkingService)
    {
        new MauiIcon();
        InitializeComponent();
        _storage = storage;
        _departmentsStorage = departments;
        _isWorkingService = isWorkingService;
        // Bindable action the view can call to reload both lists under a working scope.
        RefreshAction = () =>
        {
            using var _ = _isWorkingService.GetWorkingScope();
            LoadElements();
        };
    }

    #endregion Constructors

    #region Event Methods

    /// <summary>
    /// Reloads on every navigation to the page, so changes made elsewhere show up on return.
    /// </summary>
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        LoadElements();
    }

    #endregion

    private async Task LoadElements()
    {
        using var _ = _isWorkingService.GetWorkingScope();
        try
        {
            var elements = new ObservableCollection<ProductModel>();
            // Products are sorted by name once here; later inserts keep that order through
            // InsertElementAtPositionByOrder.
            foreach (var e in (await _storage.EnumerateAsync()).OrderBy(o => o.Name))
                elements.Add(e);
            Elements = elements;

            var departments = await _departmentsStorage.EnumerateAsync();
            _departmentModels = departments.OrderBy(o => o.Name).ToList();
            var departmentNames = new ObservableCollection<string>();
            foreach (var d in _departmentModels.Select(o => o.Name))
                departmentNames.Add(d);
            Departments = departmentNames;
        }
        catch (Exception ex)
        {
            await NotificationHelper.ShowToast($"Impossibile caricare i dati: {ex.Message}");
        }
    }

    private string? ResolveDepartmentId(string? departmentName)
    {
        // The match is exact and case-sensitive on the name; an unknown or null name, or an empty
        // cache, gives a null id.
        return _departmentModels.FirstOrDefault(o => o.Name == departmentName)?.Id;
    }

    private async void AddButton_Clicked(object sender, EventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();
        await Add();
    }

    private async void NewNameEntry_Completed(object sender, EventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();
        await Add();
    }

    private async Task Add()
    {
        using var _ = _isWorkingService.GetWorkingScope();
        // Blank names are ignored.
        if (string.IsNullOrEmpty(NewNameEntry.Text)) return;
        // A name already in the list is ignored, compared case-insensitively, so "Milk" is
        // rejected when "milk" exists.
        if (Elements.Any(o => o.Name.Equals(NewNameEntry.Text, StringComparison.InvariantCultureIgnoreCase))) return;
        // The chosen department name is stored as given and also resolved to an id from the cached
        // models.
        var departmentName = Convert.ToString(NewDepartmentPicker.SelectedItem);
        try
        {
            var product = await _storage.AddOrUpdateAsync(new ProductModel
            {
                Name = NewNameEntry.Text,
                Active = true,
                Department = departmentName,
                DepartmentId = ResolveDepartmentId(departmentName)
            });
            // The product returned by the service, not the local draft, is inserted at its
            // name-ordered position, with Id identifying it; the entry is then cleared and
            // refocused for the next item.
            Elements.InsertElementAtPositionByOrder(product, o => o.OrderBy(a => a.Name), (a, b) => a.Id == b.Id);
            NewNameEntry.Text = string.Empty;
            NewNameEntry.Focus();
        }
        catch (Exception ex)
        {
            await NotificationHelper.ShowToast($"Impossibile salvare i dati: {ex.Message}");
        }
    }

    private async void DeleteButton_Clicked(object sender, EventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();
        var element = (sender as Button)!.BindingContext as ProductModel;
        try
        {
            // The item leaves the list only after the service delete succeeds; on failure it stays
            // and a toast is shown.
            await _storage.DeleteAsync(element!.Id);
            Elements.Remove(element);
        }
        catch (Exception ex)
        {
            await NotificationHelper.ShowToast($"Impossibile eliminare i dati: {ex.Message}");
        }
    }

    private void EditButton_Clicked(object sender, EventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();
        var element = (sender as Button)!.BindingContext as ProductModel;
        // Only switches the model's Editing flag; nothing is saved here.
        element!.Editing = true;
    }

    private async void SaveButton_Clicked(object sender, EventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();
        var element = (sender as Button)!.BindingContext as ProductModel;
        element!.Editing = false;
        // The department may have changed during the edit, so its id is resolved again before
        // saving.
        element.DepartmentId = ResolveDepartmentId(element.Department);
        try
        {
            await _storage.AddOrUpdateAsync(element);
            // Removing and reinserting moves the item to its new position when its name changed.
            Elements.Remove(element);
            Elements.InsertElementAtPositionByOrder(element, o => o.OrderBy(a => a.Name), (a, b) => a.Id == b.Id);
        }
        catch (Exception ex)
        {
            // The edit stays open, so it can be saved again or cancelled.
            element.Editing = true;
            await NotificationHelper.ShowToast($"Impossibile salvare i dati: {ex.Message}");
        }
    }

    private async void CancelButton_Clicked(object sender, EventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();
        var element = (sender as Button)!.BindingContext as ProductModel;
        element!.Editing = false;
        try
        {
            // Cancel drops local edits by reading the stored product and copying back its name and
            // department fields; if that read fails, editing reopens.
            var targetElement = await _storage.SingleAsync(element.Id);
            element.Name = targetElement.Name;
            element.Department = targetElement.Department;
            element.DepartmentId = targetElement.DepartmentId;
        }
        catch (Exception ex)
        {
            element.Editing = true;
            await NotificationHelper.ShowToast($"Impossibile caricare i dati: {ex.Message}");
        }
    }

    private void PageTitle_ReloadRequest(object sender, EventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();
        // A reload asked for from the page title takes the same path as navigation.
        LoadElements();
    }
}
