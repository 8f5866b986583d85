/*
 * Shows departments sorted by name and lets the user add, rename and delete them through
 * DepartmentsApiService. Loading runs on navigation, on the page title's reload request and
 * through RefreshAction. Each handler first calls the service and then changes the bound Elements
 * collection, so on-screen order follows the names. Every handler holds a working scope from
 * IsWorkingService while it runs, and service errors appear as toasts.
 */
using Groceries.App.Models;
using Groceries.App.Services;
using Cloud.Dralenex.Shared.Maui.Services;
using Cloud.Dralenex.Shared.Maui.Helpers;
using Cloud.Dralenex.Shared.Shared.Helpers;
using System.Collections.ObjectModel;
using Maui.BindableProperty.Generator.Core;
using System.Runtime;
using CommunityToolkit.Maui.Converters;
using MauiIcons.Core;
using MauiIcons.Material.Outlined;

namespace Groceries.App.Pages;

public partial class Departments : ContentPage
{
    /// <summary>
    /// Backs the bindable Elements property. LoadElements replaces the whole collection, while add,
    /// save and delete change it in place.
    /// </summary>
    [AutoBindable]
    ObservableCollection<DepartmentModel> _elements = new ObservableCollection<DepartmentModel>();

    DepartmentsApiService _storage;
    IsWorkingService _isWorkingService;

    [AutoBindable]
    Action _refreshAction;

    public Departments(DepartmentsApiService storage, IsWorkingService isWorkingService)
	{
        this.InitializeComponent();
        this._storage = storage;
        this._isWorkingService = isWorkingService;
        new MauiIcon();
        // Exposed as a bindable property so the markup can start a reload.
        this.RefreshAction = () =>
        {
            using var _ = this._isWorkingService.GetWorkingScope();
            this.LoadElements();
        };
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        this.LoadElements();
    }

    /// <summary>
    /// Builds a new collection sorted by Name and assigns it once, so bindings see a single
    /// replacement. For example, "Fruit", "Bakery" and "Dairy" become "Bakery", "Dairy", "Fruit".
    /// </summary>
    async Task LoadElements()
    { 
        using var _ = this._isWorkingService.GetWorkingScope();
        try
        {
            var elements = await this._storage.EnumerateAsync();
            ObservableCollection<DepartmentModel> output = [];
            foreach (var i in elements.OrderBy(o => o.Name))
            {
                output.Add(i);
            }
            Elements = output;
        }
        catch (Exception e)
        {
            // The message is shown to the user in Italian.
            await NotificationHelper.ShowToast("Impossibile caricare i dati: " + e.Message);
        }
    }


    /// <summary>
    /// Clicking the button and completing the entry both lead to Add, which also takes its own
    /// working scope.
    /// </summary>
    async void AddButton_Clicked(object sender, EventArgs e)
    {
        using var _ = this._isWorkingService.GetWorkingScope();
        await Add();
    }

    async void NewNameEntry_Completed(object sender, EventArgs e)
    {
        using var _ = this._isWorkingService.GetWorkingScope();
        await Add();
    }

    async Task Add()
    { 
        using var _ = this._isWorkingService.GetWorkingScope();
        // Empty text returns without calling the service or showing any message.
        if(string.IsNullOrEmpty(this.NewNameEntry.Text)) return;
        // The duplicate check ignores case, so "milk" is rejected when "Milk" is already listed.
        // When Elements is null the check passes.
        if(this.Elements?.Any(o => o.Name.Equals(this.NewNameEntry.Text, StringComparison.InvariantCultureIgnoreCase)) == true) return;

        try
        {
            // Uses the element the service returns, not the one sent, so the inserted row carries
            // whatever the service filled in, such as its Id.
            var newElement = await this._storage.AddOrUpdateAsync(new () { Name = this.NewNameEntry.Text});

            this.Elements.InsertElementAtPositionByOrder(newElement, (o) => o.OrderBy(a => a.Name), (a, b) => a.Id == b.Id);
            // Clearing the entry and focusing it again lets the next name be typed straight away.
            this.NewNameEntry.Text = string.Empty;
            this.NewNameEntry.Focus();
        }
        catch (Exception ex)
        {
            await NotificationHelper.ShowToast("Impossibile salvare i dati: " + ex.Message);
        }
    }
    
    async void DeleteButton_Clicked(object sender, EventArgs e)
    {
        using var _ = this._isWorkingService.GetWorkingScope();
        // The button's binding context is the row's DepartmentModel.
        var element = (sender as BindableObject).BindingContext as DepartmentModel;
        try
        {
            await this._storage.DeleteAsync(element.Id);
            // Runs only after the service delete succeeds, so the row stays visible if the delete
            // fails.
            this.Elements.Remove(element);
        }
        catch (Exception ex)
        {
            await NotificationHelper.ShowToast("Impossibile eliminare i dati: " + ex.Message);
        }
    }

    void EditButton_Clicked(object sender, EventArgs e)
    { 
        using var _ = this._isWorkingService.GetWorkingScope();
        var element = (sender as BindableObject).BindingContext as DepartmentModel;
        element.Editing = true;
    }

    async void SaveButton_Clicked(object sender, EventArgs e)
    {
        using var _ = this._isWorkingService.GetWorkingScope();
        var element = (sender as BindableObject).BindingContext as DepartmentModel;
        element.Editing = false;

        try
        {
            await this._storage.AddOrUpdateAsync(element);

            // Removing and then reinserting moves a renamed element to its new place by name.
            // Renaming "Apples" to "Zucchini" moves it to the end.
            this.Elements.Remove(element);
            this.Elements.InsertElementAtPositionByOrder(element, (o) => o.OrderBy(a => a.Name), (a, b) => a.Id == b.Id);
        }
        catch (Exception ex)
        {
            // The edit stays open, so it can be saved again or cancelled.
            element.Editing = true;
            await NotificationHelper.ShowToast("Impossibile salvare i dati: " + ex.Message);
        }
    }
    
    async void CancelButton_Clicked(object sender, EventArgs e)
    {
        using var _ = this._isWorkingService.GetWorkingScope();
        var element = (sender as BindableObject).BindingContext as DepartmentModel;
        element.Editing = false;

        try
        {
            // Reloads the saved name from the service, discarding any text the user changed
            // through the binding.
            var originalElement = await this._storage.SingleAsync(element.Id);

            element.Name = originalElement.Name;
        }
        catch (Exception ex)
        {
            element.Editing = true;
            await NotificationHelper.ShowToast("Impossibile caricare i dati: " + ex.Message);
        }
    }
    
    void PageTitle_ReloadRequest(object sender, EventArgs e)
    {
        using var _ = this._isWorkingService.GetWorkingScope();
        this.LoadElements();
    }
    
}
