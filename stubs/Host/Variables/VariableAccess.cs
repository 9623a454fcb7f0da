// Stand-in for the host program's variable access: the variables that the host side adds, their drag object and their recorded values.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using torneTec.Common.DataTypes;
using torneTec.ValueStoreKernelLib3;

namespace torneTec.Common.VariableAccessLib
{
    #region Enums and delegate
    /// <summary>Pages of a value change.</summary>
    public enum VaPageIDConstants
    {
    }

    /// <summary>Kinds of variable access.</summary>
    public enum VaVariableAccessType
    {
        VaVariableAccessSource
    }

    /// <summary>Variable characteristics.</summary>
    public enum VaVariableCharacteristicsConstants
    {
        VarCharacteristicsNone,
        VarCharacteristicsAccessOnly
    }

    /// <summary>Kinds of conversion.</summary>
    public enum VaVariableConversionTypeConstants
    {
        VaVariableConversionTypeText,
        VaVariableConversionTypeBitArray,
        VaVariableConversionTypeStateMachine,
        VaVariableConversionTypeLinear
    }

    /// <summary>Handles a value change of an accessed variable.</summary>
    public delegate void IVaVariableAccessorEvents_OnValueChangedEventHandler(VaPageIDConstants PageID);
    #endregion

    #region Interfaces
    /// <summary>Converts source values.</summary>
    public interface IVaConversionCalculator
    {
        /// <summary>True when source values can be converted.</summary>
        bool IsSourceConvPossible();
        /// <summary>Converts the first count values in place.</summary>
        void SourceToConverted(int count, double[] values);
    }

    /// <summary>A variable of a device.</summary>
    public interface IVaDeviceVariableInfo
    {
        /// <summary>The device name.</summary>
        string DeviceName { get; }
    }

    /// <summary>Information of the converted variable.</summary>
    public interface IVaModeDependentVariableInfo
    {
        /// <summary>The unit.</summary>
        string Unit { get; }
    }

    /// <summary>The variable access manager.</summary>
    public interface IVaVariableAccessManager
    {
        /// <summary>Finds a variable by id.</summary>
        IVaVariableInfo GetVariableInfo(string variableID);
        /// <summary>Reads the variables of a drag object.</summary>
        IVaVariableDataObject GetVariableDataObject(System.Runtime.InteropServices.ComTypes.IDataObject dataObject);
        /// <summary>Gives an accessor of a variable.</summary>
        IVaVariableAccessor GetVariableAccessor(IVaVariableInfo info, VaVariableAccessType accessType);
    }

    /// <summary>Access to a variable's value.</summary>
    public interface IVaVariableAccessor
    {
        /// <summary>The source value.</summary>
        IVaVariableValue VariableSourceValue { get; }
    }

    /// <summary>Events of a variable accessor.</summary>
    public interface IVaVariableAccessorEvents
    {
        /// <summary>Raised when the value changes.</summary>
        event IVaVariableAccessorEvents_OnValueChangedEventHandler OnValueChanged;
    }

    /// <summary>The conversion of a variable.</summary>
    public interface IVaVariableConversionInfo
    {
        /// <summary>The kind of conversion.</summary>
        VaVariableConversionTypeConstants ConversionType { get; }
        /// <summary>The calculator.</summary>
        IVaConversionCalculator Calculator { get; }
    }

    /// <summary>The variables of a drag object.</summary>
    public interface IVaVariableDataObject
    {
        /// <summary>The variables.</summary>
        IVaVariableInfos VariableInfos { get; }
    }

    /// <summary>Information of a variable.</summary>
    public interface IVaVariableInfo
    {
        /// <summary>The name.</summary>
        string VariableName { get; }
        /// <summary>The path.</summary>
        string VariablePath { get; }
        /// <summary>A name of the variable by level.</summary>
        string GetVariableName(int level);
        /// <summary>The data type name.</summary>
        string DataTypeName { get; }
        /// <summary>Information of the converted variable.</summary>
        IVaModeDependentVariableInfo ConvertedInfo { get; }
        /// <summary>The id.</summary>
        string FullInternalIdentifier { get; }
        /// <summary>The data type.</summary>
        BaseType DataType { get; }
        /// <summary>The variable description element.</summary>
        object OriginalElement { get; }
        /// <summary>The characteristics.</summary>
        VaVariableCharacteristicsConstants VariableCharacteristics { get; }
    }

    /// <summary>A list of variables.</summary>
    public interface IVaVariableInfos
    {
        /// <summary>The number of variables.</summary>
        int Count { get; }
        /// <summary>The variable at an index.</summary>
        IVaVariableInfo Item(int index);
    }

    /// <summary>A variable value.</summary>
    public interface IVaVariableValue
    {
        /// <summary>The current value.</summary>
        object CurrentValue { get; }
    }
    #endregion

    /// <summary>The variables the host side added.</summary>
    public class VariableAccessManager : IVaVariableAccessManager
    {
        /// <summary>Drag format of variables.</summary>
        public const string VariableFormat = "torneTec Variable Description Element";
        /// <summary>Drag format of variables with recorded samples.</summary>
        public const string MeasurementFormat = "torneTec Measurement Variable Description Element";

        /// <summary>The added variables.</summary>
        public List<Variable> Variables { get; } = new List<Variable>();

        #region Host side
        /// <summary>Adds a variable of a device (platform name), with optional samples, linear conversion and unit.</summary>
        public Variable AddVariable(string device, string path, BaseType dataType, object[] samples = null, double[] times = null,
            int timeElementSize = 8, double factor = 1, double offset = 0, string unit = null, bool accessOnly = false)
        {
            Variable variable = new Variable(device, path, dataType) { Factor = factor, Offset = offset, Unit = unit, AccessOnly = accessOnly };
            if (samples != null)
            {
                variable.SetSamples(samples, times, timeElementSize);
            }
            Variables.Add(variable);
            return variable;
        }

        /// <summary>Makes the drag object of the variable browser carrying the variables.</summary>
        public DataObject CreateDragObject(params Variable[] variables)
        {
            DataObject data = new DataObject();
            data.SetData(VariableFormat, variables);
            if (Array.TrueForAll(variables, v => v.CurrentValue.Values != null))
            {
                data.SetData(MeasurementFormat, variables);
            }
            return data;
        }
        #endregion

        #region IVaVariableAccessManager
        /// <summary>Finds a variable by id (device + "()://" + path); null when unknown.</summary>
        public IVaVariableInfo GetVariableInfo(string variableID)
        {
            return Variables.Find(v => v.FullInternalIdentifier == variableID);
        }

        /// <summary>Reads the variables back from a drag object; null when it carries none.</summary>
        public IVaVariableDataObject GetVariableDataObject(System.Runtime.InteropServices.ComTypes.IDataObject dataObject)
        {
            IDataObject data = dataObject as IDataObject;
            Variable[] variables = data == null ? null : data.GetData(VariableFormat) as Variable[];
            return variables == null ? null : new VariableDataObject(variables);
        }

        /// <summary>Gives the accessor of a variable (the variable itself).</summary>
        public IVaVariableAccessor GetVariableAccessor(IVaVariableInfo info, VaVariableAccessType accessType)
        {
            return (Variable)info;
        }
        #endregion
    }

    /// <summary>The variables read from a drag object.</summary>
    internal class VariableDataObject : IVaVariableDataObject, IVaVariableInfos
    {
        private readonly Variable[] variables;

        /// <summary>Makes the list.</summary>
        public VariableDataObject(Variable[] variables)
        {
            this.variables = variables;
        }

        /// <summary>The variables (this list).</summary>
        public IVaVariableInfos VariableInfos
        {
            get { return this; }
        }

        /// <summary>The number of variables.</summary>
        public int Count
        {
            get { return variables.Length; }
        }

        /// <summary>The variable at an index.</summary>
        public IVaVariableInfo Item(int index)
        {
            return variables[index];
        }
    }

    /// <summary>A variable the host side added; it is also its own description element, accessor and conversion.</summary>
    public class Variable : IVaVariableInfo, IVaDeviceVariableInfo, IVaModeDependentVariableInfo, IVaVariableConversionInfo,
        IVaConversionCalculator, IVaVariableAccessor, IVaVariableAccessorEvents, IVaVariableValue, torneTec.Common.BasicVarDesc.IVDVariable
    {
        /// <summary>Makes a variable without samples.</summary>
        internal Variable(string device, string path, BaseType dataType)
        {
            DeviceName = device;
            VariablePath = path;
            DataType = dataType;
            CurrentValue = new ValueStoreClass(null, ValueStoreClass.Sizes[(int)dataType], dataType);
        }

        #region Host side
        /// <summary>The conversion factor.</summary>
        public double Factor { get; set; }
        /// <summary>The conversion offset.</summary>
        public double Offset { get; set; }
        /// <summary>True for an access-only variable.</summary>
        public bool AccessOnly { get; set; }

        /// <summary>Sets the recorded samples and their time axis (elements of 1, 2, 4 or 8 bytes), then raises OnValueChanged.</summary>
        public void SetSamples(object[] samples, double[] times, int timeElementSize)
        {
            BaseType timeType = (BaseType)Math.Max(0, Array.IndexOf(ValueStoreClass.Sizes, timeElementSize));
            CurrentValue.TimeAxis = new ValueStoreClass(times, timeElementSize, timeType);
            CurrentValue.Values = samples;
            OnValueChanged?.Invoke(default(VaPageIDConstants));
        }

        /// <summary>The id.</summary>
        public override string ToString()
        {
            return FullInternalIdentifier;
        }
        #endregion

        #region IVaVariableInfo
        /// <summary>The last element of the path.</summary>
        public string VariableName
        {
            get { return VariablePath.Substring(VariablePath.LastIndexOf('/') + 1); }
        }
        /// <summary>The path.</summary>
        public string VariablePath { get; }
        /// <summary>The device name.</summary>
        public string DeviceName { get; }
        /// <summary>The data type.</summary>
        public BaseType DataType { get; }
        /// <summary>The data type name.</summary>
        public string DataTypeName
        {
            get { return DataType.ToString(); }
        }
        /// <summary>Device + "()://" + path.</summary>
        public string FullInternalIdentifier
        {
            get { return DeviceName + "()://" + VariablePath; }
        }
        /// <summary>The unit information; null without unit.</summary>
        public IVaModeDependentVariableInfo ConvertedInfo
        {
            get { return Unit == null ? null : this; }
        }
        /// <summary>The unit.</summary>
        public string Unit { get; set; }
        /// <summary>The description element (this variable).</summary>
        public object OriginalElement
        {
            get { return this; }
        }
        /// <summary>Access-only or none.</summary>
        public VaVariableCharacteristicsConstants VariableCharacteristics
        {
            get { return AccessOnly ? VaVariableCharacteristicsConstants.VarCharacteristicsAccessOnly : VaVariableCharacteristicsConstants.VarCharacteristicsNone; }
        }

        /// <summary>Level 8 gives the block (the path element holding the variable), other levels the variable name.</summary>
        public string GetVariableName(int level)
        {
            string[] parts = VariablePath.Split('/');
            return level == 8 && parts.Length > 1 ? parts[parts.Length - 2] : VariableName;
        }
        #endregion

        #region Conversion
        /// <summary>Linear.</summary>
        public VaVariableConversionTypeConstants ConversionType
        {
            get { return VaVariableConversionTypeConstants.VaVariableConversionTypeLinear; }
        }
        /// <summary>The calculator (this variable).</summary>
        public IVaConversionCalculator Calculator
        {
            get { return this; }
        }

        /// <summary>True when the conversion is not the identity.</summary>
        public bool IsSourceConvPossible()
        {
            return Factor != 1 || Offset != 0;
        }

        /// <summary>Converts the first count values in place: value * Factor + Offset.</summary>
        public void SourceToConverted(int count, double[] values)
        {
            for (int i = 0; i < count; i++)
            {
                values[i] = values[i] * Factor + Offset;
            }
        }
        #endregion

        #region Access
        /// <summary>Raised when SetSamples changes the value.</summary>
        public event IVaVariableAccessorEvents_OnValueChangedEventHandler OnValueChanged;
        /// <summary>The source value (this variable).</summary>
        public IVaVariableValue VariableSourceValue
        {
            get { return this; }
        }
        /// <summary>The value store: samples as Value, time axis as TimeAxis.</summary>
        public ValueStoreClass CurrentValue { get; }
        object IVaVariableValue.CurrentValue
        {
            get { return CurrentValue; }
        }
        #endregion
    }
}
