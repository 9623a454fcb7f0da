/*
 * Reads one variable's current value into a signal value, with the time axis as X and the
 * optionally converted samples as Y. The constructor computes at once when the value store already
 * holds data; otherwise it subscribes to the accessor's change event and computes on each
 * notification. After computing it raises OnAdapterValueChanged and only then sets
 * ComputationFinished, which the drop handler polls. Destroy detaches the accessor event and drops
 * the references.
 */
using System;
using torneTec.Common.VariableAccessLib;
using torneTec.Common.MessageHandler;
using torneTec.SignalEditor.ViewLibrary;
using ASAM.HILAPI.Interfaces.Common.ValueContainer;
using torneTec.ValueStoreKernelLib3;
using ASAM.HILAPI.Implementation.Common.ValueContainer;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
    internal class VariableAdapter
    {
        internal event AdapterEventHandler<VariableAdapter> OnAdapterValueChanged;
        IVaVariableAccessor accessor = null;
        IVaVariableAccessorEvents accessorEvents = null;
        IVaVariableValue varValue = null;
        ValueStore valStore = null;
        IValueStoreFast valStoreFast = null;
        IVaVariableInfo varInfo = null;
        ISignalValue mySignalValue = null;
        /// <summary>
        /// Set after the value and event; never reset, so later change events recompute the value
        /// while the flag stays true.
        /// </summary>
        bool computationFinished = false;

        public IVaVariableInfo VarInfo
        {
            get
            {
                return varInfo;
            }
        }
        public ISignalValue ComputedSignalValue
        {
            get
            {
                return mySignalValue;
            }
        }
        public bool ComputationFinished
        {
            get
            {
                return computationFinished;
            }
        }

        internal VariableAdapter(IVaVariableAccessor accessor, IVaVariableInfo info)
        {
            this.accessor = accessor;
            // Explicit cast: an accessor without the event interface throws here rather than
            // leaving accessorEvents null.
            accessorEvents = (IVaVariableAccessorEvents)accessor;
            varValue = accessor.VariableSourceValue;
            valStore = varValue.CurrentValue as ValueStore;
            valStoreFast = varValue.CurrentValue as IValueStoreFast;
            varInfo = info;
            // Data already present: compute synchronously and return without subscribing, so
            // Destroy then has no handler to detach.
            if (valStore.Value != null)
            {
                ForceDataLoading();
                return;
            }

            if (accessorEvents != null)
            {
                accessorEvents.OnValueChanged += accessor_OnValueChanged;
            }
        }

        /// <summary>
        /// The computed signal value is not cleared and stays readable after this call.
        /// </summary>
        internal void Destroy()
        {
            if (accessorEvents != null)
            {
                accessorEvents.OnValueChanged -= accessor_OnValueChanged;
            }

            accessor = null;
            varInfo = null;
            valStore = null;
            valStoreFast = null;
            varValue = null;
        }

        private void accessor_OnValueChanged(VaPageIDConstants PageID)
        {
            ForceDataLoading();
        }

        /// <summary>
        /// Controlls that variable value are filled
        /// </summary>
        private void ForceDataLoading()
        {
            //Value available --> load the data
            this.mySignalValue = CreateSignalValue();
            if(OnAdapterValueChanged != null)
            {
                OnAdapterValueChanged(this);
            }
            // Set after the handlers ran, so the flag marks the end of the whole step.
            computationFinished = true;
        }

        /// <summary>
        /// Creates signal Value
        /// </summary>
        /// <returns>ISignalValue-Object</returns>
        private ISignalValue CreateSignalValue()
        {
            SignalValue returnValue = null;
            try
            {
                // Created empty first so that a later failure still returns an object holding
                // whatever samples were added by then.
                IFloatVectorValue xValues = new FloatVectorValue(new double[0]);
                IFloatVectorValue yValues = new FloatVectorValue(new double[0]);
                returnValue = new SignalValue(xValues, yValues);


                object valueLine = valStore.Value;
                object[] arrayLine = valueLine as object[];
                // Throws if the value is not an object array; the catch then returns the partly
                // filled signal value.
                int arraySize = arrayLine.Length;

                IValueStore valueStoreNumeric = valStore.TimeAxis as IValueStore;
                IValueStoreFast valueStoreNumericFast = valStore.TimeAxis as IValueStoreFast;


                double[] variableValues = new double[arraySize];
                int i;

                for (i = 0; i < arraySize; i++)
                {
                    variableValues[i] = Convert.ToDouble(arrayLine[i]);
                }

                // X comes from the time axis, read by its element size in bytes; for example an
                // 8-byte axis with 3 samples is filled into a double array and added as 3 X
                // values, while any size other than 1, 2, 4 or 8 leaves X empty. Each fill reads
                // arraySize elements, the length of the value array.
                switch (valueStoreNumeric.BaseTypeSize)
                {
                    case 1:
                        byte[] byteValues = new byte[arraySize];
                        valueStoreNumericFast.Fill1ByteArray(arraySize, out byteValues[0], valueStoreNumeric.BaseType, 0);
                        for (i = 0; i < arraySize; i++)
                        {
                            xValues.Value.Add(byteValues[i]);
                        }
                        break;
                    case 2:
                        short[] sValues = new short[arraySize];
                        valueStoreNumericFast.Fill2ByteArray(arraySize, out sValues[0], valueStoreNumeric.BaseType, 0);
                        for (i = 0; i < arraySize; i++)
                        {
                            xValues.Value.Add(sValues[i]);
                        }
                        break;
                    case 4:
                        int[] iValues = new int[arraySize];
                        valueStoreNumericFast.Fill4ByteArray(arraySize, out iValues[0], valueStoreNumeric.BaseType, 0);
                        for (i = 0; i < arraySize; i++)
                        {
                            xValues.Value.Add(iValues[i]);
                        }
                        break;
                    case 8:
                        double[] dValues = new double[arraySize];
                        valueStoreNumericFast.Fill8ByteArray(arraySize, out dValues[0], valueStoreNumeric.BaseType, 0);
                        for (i = 0; i < arraySize; i++)
                        {
                            xValues.Value.Add(dValues[i]);
                        }
                        break;
                    default:
                        break;

                }

                // Conversion runs in place on the Y samples only when the calculator can convert
                // from source and the type is not text, bit array or state machine; those keep raw
                // values.
                IVaVariableConversionInfo convInfo = varInfo as IVaVariableConversionInfo;
                if (convInfo != null && convInfo.ConversionType != VaVariableConversionTypeConstants.VaVariableConversionTypeText
                    && convInfo.ConversionType != VaVariableConversionTypeConstants.VaVariableConversionTypeBitArray
                    && convInfo.ConversionType != VaVariableConversionTypeConstants.VaVariableConversionTypeStateMachine
                    && convInfo.Calculator.IsSourceConvPossible())
                {
                    convInfo.Calculator.SourceToConverted(variableValues.Length, variableValues);
                }

                // Y is added after conversion, one entry per element of the value array.
                for (int j = 0; j < arraySize; j++)
                {
                    yValues.Value.Add(variableValues[j]);
                }

                returnValue.SetValues(xValues, yValues);
            }
            catch (Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1102", ex.ToString());
            }
            return returnValue;
        }
    }
}
