/*
 * Department record with an id and an observable name; the Editing flag notifies bindings but is
 * excluded from JSON and data-contract serialization.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using System.Runtime.Serialization;

namespace Groceries.App.Models;

public partial class DepartmentModel : ObservableObject
{
    public string? Id { get; set; }
    [ObservableProperty]
    string name;

    bool _editing = false;

    [IgnoreDataMember]
    [JsonIgnore]
    public bool Editing
    {
        get => _editing;
        set
        {
            // Setting the same value raises no notification.
            if (_editing != value)
            {
                _editing = value;
                OnPropertyChanged();
            }
        }
    }
}
