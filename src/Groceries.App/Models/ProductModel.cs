/*
 * Product record with an id, observable name, department text and active flag; Editing notifies
 * bindings but is skipped by JSON and data-contract serializers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using System.Runtime.Serialization;

namespace Groceries.App.Models;

public partial class ProductModel : ObservableObject
{
    public string? Id { get; set; }
    [ObservableProperty]
    string name;
    [ObservableProperty]
    string department;
    [ObservableProperty]
    bool active;

    bool _editing = false;

    [IgnoreDataMember]
    [JsonIgnore]
    public bool Editing
    {
        get => _editing;
        set
        {
            if (_editing != value)
            {
                _editing = value;
                OnPropertyChanged();
            }
        }
    }
    /// <summary>
    /// Set independently of the Department name; nothing here keeps the two matching.
    /// </summary>
    public string? DepartmentId { get; set; }
}
