/*
 * Holds the navigator entries for the signal editor: a base class keeps an integer item ID and a
 * view-open flag, and two subclasses add either a signal generator or a signal description set.
 * Each subclass constructor stores its payload first and then the ID, and nothing here validates
 * either value.
 */
using ASAM.HILAPI.Interfaces;
using ASAM.HILAPI.Interfaces.Common.Signal;
using ASAM.HILAPI.Interfaces.MAPort.Stimulus;

using torneTec.SignalEditor.ControlDeskAdapter;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// This class represents the non generic signal item
    /// </summary>
    internal class SignalItem
    {
        #region Private member
        /// <summary>
        /// Starts at -1, and a plain SignalItem keeps -1 until a caller sets ItemID; the subclass
        /// constructors overwrite it with their id argument.
        /// </summary>
        private int itemID = -1;
        private bool isViewOpen = false;
        #endregion

        #region Internal properties
        internal int ItemID
        {
            get { return itemID; }
            set { itemID = value; }
        }

        internal bool IsViewOpen
        {
            get { return isViewOpen; }
            set { isViewOpen = value; }
        }
        #endregion
    }

    /// <summary>
    /// This class represents a signal generator item in the navigator
    /// </summary>
    internal class SignalGeneratorItem : SignalItem
    {
        #region Private Member

        /// <summary>
        /// May hold null, since the constructor stores whatever it receives and the setter can
        /// replace it later.
        /// </summary>
        private ISignalGenerator generator;
        #endregion

        #region Internal properties
        internal ISignalGenerator Generator
        {
            get { return generator; }
            set { generator = value; }
        }
        #endregion

        #region Public methods
        internal SignalGeneratorItem(int id, ISignalGenerator generator)
        {
            this.generator = generator;
            this.ItemID = id;
        }
        #endregion
    }

    /// <summary>
    /// This class represents a signal set item in the navigator
    /// </summary>
    internal class SignalSetItem : SignalItem
    {
        #region Private Member

        private ISignalDescriptionSet signalSet;
        #endregion

        #region Internal properties
        internal ISignalDescriptionSet SignalSet
        {
            get { return signalSet; }
            set { signalSet = value; }
        }
        #endregion

        #region Public methods
        internal SignalSetItem(int id, ISignalDescriptionSet signalSet)
        {
            // Assigns through the property setter, while SignalGeneratorItem writes its field
            // directly; both reach the same stored value.
            this.SignalSet = signalSet;
            this.ItemID = id;
        }
        #endregion
    }
}
