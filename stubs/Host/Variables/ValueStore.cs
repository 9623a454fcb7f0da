// Stand-in for the host program's data types and value stores: recorded samples and their time axis.
using System;
using torneTec.Common.DataTypes;

namespace torneTec.Common.DataTypes
{
    /// <summary>Base data types (one per element size 1, 2, 4 and 8 bytes).</summary>
    public enum BaseType
    {
        BasetypeUnknown,
        BasetypeUInt8,
        BasetypeInt16,
        BasetypeInt32,
        BasetypeFloat64
    }
}

namespace torneTec.ValueStoreKernelLib3
{
    /// <summary>A store of values with a time axis.</summary>
    public interface IValueStore
    {
        /// <summary>The values.</summary>
        object Value { get; }
        /// <summary>The time axis store.</summary>
        object TimeAxis { get; }
        /// <summary>The size of one element in bytes.</summary>
        int BaseTypeSize { get; }
        /// <summary>The base type of the elements.</summary>
        int BaseType { get; }
    }

    /// <summary>Copies store elements into arrays.</summary>
    public interface IValueStoreFast
    {
        /// <summary>Fills an array of 1 byte elements, starting at its first element.</summary>
        void Fill1ByteArray(int count, out byte first, int baseType, int startIndex);
        /// <summary>Fills an array of 2 byte elements, starting at its first element.</summary>
        void Fill2ByteArray(int count, out short first, int baseType, int startIndex);
        /// <summary>Fills an array of 4 byte elements, starting at its first element.</summary>
        void Fill4ByteArray(int count, out int first, int baseType, int startIndex);
        /// <summary>Fills an array of 8 byte elements, starting at its first element.</summary>
        void Fill8ByteArray(int count, out double first, int baseType, int startIndex);
    }

    /// <summary>A value store.</summary>
    public interface ValueStore : IValueStore
    {
    }

    /// <summary>A value store over an array of values.</summary>
    public class ValueStoreClass : ValueStore, IValueStoreFast
    {
        internal static readonly int[] Sizes = { 0, 1, 2, 4, 8 };

        /// <summary>Makes a store of the values with elements of the given size and type.</summary>
        public ValueStoreClass(Array values, int baseTypeSize, BaseType baseType)
        {
            Values = values;
            BaseTypeSize = baseTypeSize;
            BaseType = (int)baseType;
        }

        #region IValueStore
        /// <summary>The stored values (null when none).</summary>
        public Array Values { get; set; }
        /// <summary>The values.</summary>
        public object Value
        {
            get { return Values; }
        }
        /// <summary>The time axis store.</summary>
        public object TimeAxis { get; set; }
        /// <summary>The size of one element in bytes.</summary>
        public int BaseTypeSize { get; set; }
        /// <summary>The base type of the elements.</summary>
        public int BaseType { get; set; }
        #endregion

        #region IValueStoreFast
        /// <summary>Fills an array of 1 byte elements, starting at its first element.</summary>
        public unsafe void Fill1ByteArray(int count, out byte first, int baseType, int startIndex)
        {
            fixed (byte* p = &first)
            {
                Fill(count, p, baseType, startIndex);
            }
        }

        /// <summary>Fills an array of 2 byte elements, starting at its first element.</summary>
        public unsafe void Fill2ByteArray(int count, out short first, int baseType, int startIndex)
        {
            fixed (short* p = &first)
            {
                Fill(count, p, baseType, startIndex);
            }
        }

        /// <summary>Fills an array of 4 byte elements, starting at its first element.</summary>
        public unsafe void Fill4ByteArray(int count, out int first, int baseType, int startIndex)
        {
            fixed (int* p = &first)
            {
                Fill(count, p, baseType, startIndex);
            }
        }

        /// <summary>Fills an array of 8 byte elements, starting at its first element.</summary>
        public unsafe void Fill8ByteArray(int count, out double first, int baseType, int startIndex)
        {
            fixed (double* p = &first)
            {
                Fill(count, p, baseType, startIndex);
            }
        }

        /// <summary>Writes count values from startIndex on, converted to T, to the memory at first.</summary>
        private unsafe void Fill<T>(int count, T* first, int baseType, int startIndex) where T : unmanaged
        {
            if (baseType != BaseType)
            {
                throw new ArgumentException("Base type " + baseType + " is not the store's base type " + BaseType);
            }
            for (int i = 0; i < count; i++)
            {
                first[i] = (T)Convert.ChangeType(Values.GetValue(startIndex + i), typeof(T));
            }
        }
        #endregion
    }
}
