using System;
using System.Collections.Generic;

namespace LorreNix.Parameters
{
    /// <summary>
    /// Declaration of a parameter. Has a identifier, a name, a value as content, ...
    /// </summary>
    public class AParameter
    {
        /// <summary>
        /// Values are powers of two, so they combine as bits: the default 1|2|4 = 7 sets all three.
        /// Without [Flags], ToString of 7 gives "7".
        /// </summary>
        public enum Type
        {
            INPARAMETER = 1,
            OUTPARAMETER = 2,
            RESULTPARAMETER = 4
        }

        /// <summary>
        /// Identifier of this parameter.
        /// </summary>
        public string Id;

        /// <summary>
        /// Content of this parameter. Can be a bool, a string, an int, ...
        /// </summary>
        public object Content;

        /// <summary>
        /// The name displayed in the exercise menu. Used to localize.
        /// </summary>
        public Dictionary<string, string> Name;

        /// <summary>
        /// Visible in exercise menu or not.
        /// </summary>
        public bool Visibility;

        /// <summary>
        /// Type of this parameter (visible in exercise menu, visible in exercise report).
        /// </summary>
        public Type ParamType;

        /// <summary>
        /// Suffix appended after the displayed content.
        /// </summary>
        public string Suffix;

        /// <summary>
        /// Prefix appended before the displayed content.
        /// </summary>
        public string Prefix;

        public bool IsDirector;

        /// <summary>
        /// Default empty constructor.
        /// All fields are set with default value.
        /// </summary>
        public AParameter()
        {
            // Format "N" gives 32 hex digits with no hyphens.
            this.Id = Guid.NewGuid().ToString("N");
            this.Name = new Dictionary<string, string>();
            this.Content = null;
            this.Visibility = true;
            this.ParamType = Type.INPARAMETER | Type.OUTPARAMETER | Type.RESULTPARAMETER;
            this.Prefix = "";
            this.Suffix = "";
            this.IsDirector = false;
        }

        /// <summary>
        /// Setter constructor using parameters given as arguments.
        /// </summary>
        /// <param name="name">Displayed name</param>
        /// <param name="content">Value (String, Int, etc...)</param>
        /// <param name="visibility">Visible or not</param>
        /// <param name="paramType">The type of the parameter</param>
        /// <param name="suffix">Suffix appended after the displayed value</param>
        /// <param name="prefix">Prefix appended before the displayed value</param>
        /// <param name="isDirector">Show in director UI ?</param>
        public AParameter(Dictionary<string, string> name, object content = null, bool visibility = true, Type paramType = Type.INPARAMETER | Type.OUTPARAMETER | Type.RESULTPARAMETER, string suffix = "", string prefix = "", bool isDirector = false)
        {
            this.Id = Guid.NewGuid().ToString("N");
            // The copy keeps the caller's key comparer. string.Clone returns the same instance, so
            // entries are copied, not strings. A null value in name throws.
            this.Name = (name != null) ? new Dictionary<string, string>(name.Count, name.Comparer) : new Dictionary<string, string>();
            if (name != null)
            {
                foreach (var item in name)
                {
                    this.Name.Add(item.Key, item.Value.Clone() as string);
                }
            }
            // Content is stored by reference, not copied.
            this.Content = content;
            this.Visibility = visibility;
            this.ParamType = paramType;
            this.Suffix = (suffix != null) ? suffix.Clone() as string : "";
            this.Prefix = (prefix != null) ? prefix.Clone() as string : "";
            this.IsDirector = isDirector;
        }

        /// <summary>
        /// Gets a new Id, so the copy does not equal other; only Clone keeps the Id. other must not
        /// be null.
        /// </summary>
        public AParameter(AParameter other)
        {
            this.Id = Guid.NewGuid().ToString("N");
            this.Name = (other.Name != null) ? new Dictionary<string, string>(other.Name.Count, other.Name.Comparer) : new Dictionary<string, string>();
            if (other.Name != null)
            {
                foreach (var item in other.Name)
                {
                    this.Name.Add(item.Key, item.Value.Clone() as string);
                }
            }
            // Content is shared with other, so a mutable value changes in both.
            this.Content = other.Content;
            this.Visibility = other.Visibility;
            this.ParamType = other.ParamType;
            this.Suffix = (other.Suffix != null) ? other.Suffix.Clone() as string : "";
            this.Prefix = (other.Prefix != null) ? other.Prefix.Clone() as string : "";
            this.IsDirector = other.IsDirector;
        }

        /// <summary>
        /// Keeps the Id, so the clone equals the original and has the same hash.
        /// </summary>
        public AParameter Clone()
        {
            AParameter step = new AParameter(this);
            if (step != null)
            {
                step.Id = (this.Id != null) ? this.Id.Clone() as string : Guid.NewGuid().ToString("N");
            }
            return step;
        }

        public static bool operator ==(AParameter _this, AParameter other)
        {
            if (ReferenceEquals(_this, null))
            {
                return ReferenceEquals(other, null);
            }
            return _this.Equals(other);
        }

        public static bool operator !=(AParameter _this, AParameter other)
        {
            return !(_this == other);
        }

        /// <summary>
        /// Equality is by Id only and needs the exact same runtime type, so a subclass never equals
        /// a base instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Verify instance type
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            AParameter step = obj as AParameter;

            // Return true if the field of same type and equals to this one
            return (this.Id == step.Id);
        }

        /// <summary>
        /// Throws if Id was set to null.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }
}
