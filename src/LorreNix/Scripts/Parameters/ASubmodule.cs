using System;

namespace LorreNix.Parameters
{
    /// <summary>
    /// A submodule.
    /// </summary>
    public class ASubmodule
    {
        /// <summary>
        /// Identifier
        /// </summary>
        public string Id;

        /// <summary>
        /// Name for UI
        /// </summary>
        public string Name;

        /// <summary>
        /// The parameters
        /// </summary>
        public ParameterManager ParameterManager;

        /// <summary>
        /// Default empty constructor.
        /// All fields are set with default value.
        /// </summary>
        public ASubmodule()
        {
            this.Id = Guid.NewGuid().ToString("N");
            this.Name = "";
            this.ParameterManager = new ParameterManager();
        }

        /// <summary>
        /// Constructor.
        /// 
        /// ID will be a new random one.
        /// </summary>
        /// <param name="name">The name of the submodule</param>
        /// <param name="parameterManager">The parameters</param>
        public ASubmodule(string name, ParameterManager parameterManager = null)
        {
            // A null name becomes empty. The parameter manager is always cloned, never shared with
            // the caller.
            this.Id = Guid.NewGuid().ToString("N");
            this.Name = (name != null) ? name.Clone() as string : "";
            this.ParameterManager = (parameterManager != null) ? parameterManager.Clone() : new ParameterManager();
        }

        /// <summary>
        /// Gets a new Id, so it does not equal other; only Clone keeps the Id.
        /// </summary>
        public ASubmodule(ASubmodule other)
        {
            this.Id = Guid.NewGuid().ToString("N");
            this.Name = (other.Name != null) ? other.Name.Clone() as string : "";
            this.ParameterManager = (other.ParameterManager != null) ? other.ParameterManager.Clone() : new ParameterManager();
        }

        /// <summary>
        /// Replaces any parameter already stored under key.
        /// </summary>
        public void AddParameter(string key, AParameter value)
        {
            this.ParameterManager.AddParameter(key, value);
        }

        public ASubmodule Clone()
        {
            ASubmodule module = new ASubmodule(this);
            if (module != null)
            {
                // A null Id becomes an empty string.
                module.Id = (this.Id != null) ? this.Id.Clone() as string : "";
            }
            return module;
        }

        public static bool operator ==(ASubmodule _this, ASubmodule other)
        {
            if (ReferenceEquals(_this, null))
            {
                return ReferenceEquals(other, null);
            }
            return _this.Equals(other);
        }

        public static bool operator !=(ASubmodule _this, ASubmodule other)
        {
            return !(_this == other);
        }

        /// <summary>
        /// Equal by Id and exact runtime type only; Name and parameters are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Verify instance type
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            ASubmodule module = obj as ASubmodule;

            // Return true if the field of same type and equals to this one
            return (this.Id == module.Id);
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }
}
