/*
 * Runs the grocery list page. Products and departments are fetched from the API services on a
 * background task, sorted, and pushed into bindable collections on the main thread. Tapping an
 * item flips its Active flag, saves it and moves it to its new sorted place, and the add pop-up
 * creates an active product in the picked department. Lists are sorted with one rule: active items
 * first, active ones by department then name, inactive ones by name. Loads and user actions run
 * inside a working scope from IsWorkingService, and load or save failures are shown as toasts.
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

public partial class ShoppingList : ContentPage
{
    private ProductsApiService _storage;
    private DepartmentsApiService _departmentsStorage;
    private IsWorkingService _isWorkingService;

    #region Properties
    /// <summary>
    /// Department records from the last load, which Add uses to turn the picker's selected name
    /// into a department id.
    /// </summary>
    private List<DepartmentModel> _departmentModels = [];

    /// <summary>
    /// The generator turns these fields into the bindable properties Elements, Departments and
    /// RefreshAction, which the code assigns and the XAML can bind.
    /// </summary>
    [AutoBindable(DefaultBindingMode = nameof(BindingMode.TwoWay))]
    private ObservableCollection<ProductModel> _elements = [];

    [AutoBindable(DefaultBindingMode = nameof(BindingMode.TwoWay))]
    private ObservableCollection<string> _departments = [];

    [AutoBindable(DefaultBindingMode = nameof(BindingMode.TwoWay))]
    private Action? _refreshAction;
    #endregion

    public ShoppingList(DepartmentsApiService departments, ProductsApiService storage, IsWorkingService isWorkingService)
    {
        _ = new MauiIcon();
        InitializeComponent();

        _storage = storage;
        _departmentsStorage = departments;
        _isWorkingService = isWorkingService;

        // Exposed as a bindable action so the view can trigger a reload, which starts the same
        // background load as navigation.
        RefreshAction = () => { using var _ = _isWorkingService.GetWorkingScope(); LoadElements(); };
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        LoadElements();
    }

    private void LoadElements()
    {
        // Runs the load on the thread pool without awaiting it. LoadElementsAsync catches its own
        // errors, so nothing escapes from the discarded task.
        _ = Task.Run(LoadElementsAsync);
    }

    private async Task LoadElementsAsync()
    {
        using var _ = _isWorkingService.GetWorkingScope();

        try
        {
            var elements = await _storage.EnumerateAsync();

            var departments = (await _departmentsStorage.EnumerateAsync()).OrderBy(o => o.Name)
                              .ToList();

            // The collections are replaced on the main thread because this code runs on the
            // thread-pool thread started by Task.Run.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // For example, Milk (active, Dairy), Apples (active, Fruit), Salt and Bread (both
                // inactive) are ordered Milk, Apples, Bread, Salt.
                Elements = new ObservableCollection<ProductModel>(
                    elements.OrderByDescending(o => o.Active)
                            .ThenBy(o => o.Active ? o.Department : o.Name)
                            .ThenBy(o => o.Name));

                _departmentModels = departments;
                Departments = new ObservableCollection<string>(departments.Select(o => o.Name));
            });
        }
        catch (Exception e)
        {
            await NotificationHelper.ShowToast("Impossibile caricare i dati: " + e.Message);
        }
    }

    private void PageTitle_ReloadRequest(object? sender, EventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();

        LoadElements();
    }

    private async void ItemGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();

        var element = (sender as BindableObject)?.BindingContext as ProductModel;
        // The flag is flipped before saving so the stored record carries the new state, and the
        // catch block flips it back if the save fails.
        element.Active = !element.Active;
        try
        {
            await _storage.AddOrUpdateAsync(element);
            // Removing and reinserting the item moves it to the slot its new Active value sorts
            // into, without rebuilding the whole collection.
            Elements.Remove(element);
            Elements.InsertElementAtPositionByOrder(element,
                                                    o => o.OrderByDescending(a => a.Active)
                                                          .ThenBy(b => b.Active ? b.Department : b.Name)
                                                          .ThenBy(d => d.Name), (a, b) => a.Id == b.Id);
        }
        catch (Exception ex)
        {
            // The item was not stored, so it keeps the state it had.
            element.Active = !element.Active;
            await NotificationHelper.ShowToast("Impossibile salvare i dati: " + ex.Message);
        }
    }

    #region Add
    private void AddButton_Clicked(object? sender, EventArgs e)
    {
        NewNameEntry.Text = string.Empty;
        AddItemPopUp.IsVisible = true;
        NewNameEntry.Focus();
    }

    private async void ConfirmAddButton_Clicked(object? sender, EventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();

        // The pop-up closes once Add returns, whether or not a product was created.
        await Add();
        AddItemPopUp.IsVisible = false;
    }

    private void CancelAddButton_Clicked(object? sender, EventArgs e)
    {
        AddItemPopUp.IsVisible = false;
    }

    private async void NewNameEntry_Completed(object? sender, EventArgs e)
    {
        using var _ = _isWorkingService.GetWorkingScope();

        await Add();
        AddItemPopUp.IsVisible = false;
    }

    private async Task Add()
    {
        using var _ = _isWorkingService.GetWorkingScope();

        if (string.IsNullOrEmpty(NewNameEntry.Text)) return;
        // Names are compared ignoring case, so "milk" is rejected without a message when "Milk" is
        // already listed. An empty name is ignored as well.
        if (Elements.Any(o => o.Name.Equals(NewNameEntry.Text, StringComparison.InvariantCultureIgnoreCase))) return;

        var departmentName = Convert.ToString(NewDepartmentPicker.SelectedItem);
        try
        {
            // DepartmentId comes from the cached department list and is null when no loaded
            // department has the picked name. The product returned by the service is inserted
            // because its Id is what the insert helper matches on.
            var newProduct = await _storage.AddOrUpdateAsync(new ProductModel()
                                                             {
                                                                 Name = NewNameEntry.Text,
                                                                 Active = true,
                                                                 Department = departmentName,
                                                                 DepartmentId = _departmentModels.FirstOrDefault(o => o.Name == departmentName)?.Id
                                                             });

            // New products are active, so they are placed among the active items, ordered by
            // department and then by name.
            Elements.InsertElementAtPositionByOrder(newProduct,
                                                    o => o.OrderByDescending(a => a.Active)
                                                          .ThenBy(b => b.Active ? b.Department : b.Name)
                                                          .ThenBy(d => d.Name), (a, b) => a.Id == b.Id);
            NewNameEntry.Text = string.Empty;
            NewNameEntry.Focus();
        }
        catch (Exception e)
        {
            await NotificationHelper.ShowToast("Impossibile salvare i dati: " + e.Message);
        }
    }
    #endregion
}
