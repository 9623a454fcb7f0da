// Stand-in for the host program's variable description elements and variable browser: records the selected variables.
using System;
using System.Collections.Generic;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableServicesInterfaces.VariableBrowser;

namespace torneTec.Common.BasicVarDesc
{
    /// <summary>A variable description element.</summary>
    public interface IVDVariable
    {
    }

    /// <summary>A collection of variable description elements.</summary>
    public interface Variables
    {
        /// <summary>Adds an element.</summary>
        void Add(IVDVariable variable);
    }

    /// <summary>A list of variable description elements.</summary>
    public class VariablesClass : Variables
    {
        /// <summary>The elements.</summary>
        public List<IVDVariable> Items { get; } = new List<IVDVariable>();

        /// <summary>Adds an element.</summary>
        public void Add(IVDVariable variable)
        {
            Items.Add(variable);
        }
    }
}

namespace torneTec.Common.VariableServicesInterfaces.VariableBrowser
{
    /// <summary>The variable browser.</summary>
    public interface IVsVariableBrowser
    {
        /// <summary>Selects variables in the browser.</summary>
        void SelectVariables(Variables variables);
    }
}

namespace torneTec.Common.VariableServicesInterfaces
{
    /// <summary>The variable services.</summary>
    public interface IVsVariableServicesManager
    {
        /// <summary>The variables management.</summary>
        IVsVariablesManagement VariablesManagement { get; }
    }

    /// <summary>The variables management.</summary>
    public interface IVsVariablesManagement
    {
        /// <summary>The variable browser.</summary>
        IVsVariableBrowser VariableBrowser { get; }
    }

    /// <summary>Variable services whose browser records the selected variables.</summary>
    public class VariableServicesManager : IVsVariableServicesManager, IVsVariablesManagement, IVsVariableBrowser
    {
        /// <summary>The variables of the last selection.</summary>
        public List<IVDVariable> SelectedVariables { get; private set; } = new List<IVDVariable>();

        /// <summary>The variables management (this object).</summary>
        public IVsVariablesManagement VariablesManagement
        {
            get { return this; }
        }

        /// <summary>The variable browser (this object).</summary>
        public IVsVariableBrowser VariableBrowser
        {
            get { return this; }
        }

        /// <summary>Records the selected variables.</summary>
        public void SelectVariables(Variables variables)
        {
            SelectedVariables = new List<IVDVariable>(((VariablesClass)variables).Items);
            Console.WriteLine("Variable browser: selected " + string.Join(", ", SelectedVariables));
        }
    }
}
