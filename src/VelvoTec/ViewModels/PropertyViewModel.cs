/*
 * Holds one editable setting for an options UI: descriptive metadata, optional numeric and length
 * limits, a default, and a current Value that raises PropertyChanged when it is replaced.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelvoTec.ViewModels
{
    public class PropertyViewModel : INotifyPropertyChanged
    {
        private object? _value;

        public string Id { get; set; }
        public string Name { get; set; }
        public string? Language { get; set; }
        public string? Description { get; set; }
        public string? Type { get; set; } // number, boolean, string, enum
        public string[]? EnumValues { get; set; }
        public string[]? EnumDescriptions { get; set; }
        public string? GroupTitle { get; set; } // Name of the property group this belongs to
        public string? EditPresentation { get; set; } // hint for control type (e.g. textbox, radiobutton)
        public int Order { get; set; } = 0; // Order within the group

        // Constraints
        public int? Minimum { get; set; }
        public int? Maximum { get; set; }
        public int? MinLength { get; set; }
        public int? MaxLength { get; set; }

        public object? Value
        {
            get => _value;
            set
            {
                // Both operands are typed object, so != compares references: assigning a freshly
                // boxed 5 over an existing boxed 5 still raises PropertyChanged, while reassigning
                // the same instance does not.
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        public object? DefaultValue { get; set; }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // Only the Value setter raises this event; the other properties change without
            // notification.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
