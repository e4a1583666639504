using System;

namespace LorreNix.Parameters
{
    /// <summary>
    /// A handler for a FSM Step.
    /// </summary>
    public class AStep
    {
        public string Id;
        public ParameterManager ParameterManager;

        /// <summary>
        /// Default empty constructor.
        /// All fields are set with default value.
        /// </summary>
        public AStep()
        {
            this.Id = Guid.NewGuid().ToString("N");
            this.ParameterManager = new ParameterManager();
        }

        /// <summary>
        /// Constructor using a copy of the given parameter manager.
        /// </summary>
        /// <param name="parameterManager">The parameter manager to copy</param>
        public AStep(ParameterManager parameterManager)
        {
            this.Id = Guid.NewGuid().ToString("N");
            this.ParameterManager = (parameterManager != null) ? parameterManager.Clone() : new ParameterManager();
        }

        /// <summary>
        /// The parameters are cloned and keep their own Ids, but the step gets a new Id.
        /// </summary>
        public AStep(AStep other)
        {
            this.Id = Guid.NewGuid().ToString("N");
            this.ParameterManager = (other.ParameterManager != null) ? other.ParameterManager.Clone() : new ParameterManager();
        }

        /// <summary>
        /// Clone this step
        /// </summary>
        /// <returns>New step with the same content</returns>
        public AStep Clone()
        {
            // The clone keeps the Id, so it equals the original. A null Id becomes an empty
            // string.
            AStep step = new AStep(this);
            if (step != null)
            {
                step.Id = (this.Id != null) ? this.Id.Clone() as string : "";
            }
            return step;
        }

        public static bool operator ==(AStep _this, AStep other)
        {
            if (ReferenceEquals(_this, null))
            {
                return ReferenceEquals(other, null);
            }
            return _this.Equals(other);
        }

        public static bool operator !=(AStep _this, AStep other)
        {
            return !(_this == other);
        }

        /// <summary>
        /// Equal by Id and exact runtime type only; parameters are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Verify instance type
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            AStep step = obj as AStep;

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
