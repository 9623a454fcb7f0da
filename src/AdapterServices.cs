/*
 * Lazily creates and caches one adapter object for each service the host asks for: data,
 * properties, feature checks and help. After the first read, each getter hands back the same
 * instance on every later call.
 */
using torneTec.SignalEditor.ViewLibrary;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
  class AdapterServices : IAdapter
  {
    private DataAdapter dataAdapter = null;
    internal DataAdapter DataAdapter
    {
      get
      {
        if (dataAdapter == null)
        {
          dataAdapter = new DataAdapter();
        }
        return dataAdapter;
      }
    }

    /// <summary>
    /// Shares the dataAdapter field with DataAdapter above, so both properties return one object,
    /// whichever is read first. Data exposes that object only as IData.
    /// </summary>
    public IData Data
    {
      get
      {
        if (dataAdapter == null)
        {
          dataAdapter = new DataAdapter();
        }
        return dataAdapter;
      }
    }

    private IProperties propertyAdapter = null;
    public IProperties Properties
    {
      get
      {
        if (propertyAdapter == null)
        {
          propertyAdapter = new PropertyAdapter();
        }
        return propertyAdapter;
      }
    }

    private torneTec.SignalEditor.ViewLibrary.ICheckFeature featureAdapter;
    public torneTec.SignalEditor.ViewLibrary.ICheckFeature CheckFeature
    {
      get
      {
        if (featureAdapter == null)
        {
          featureAdapter = new CheckFeatureAdapter();
        }
        return featureAdapter;
      }
    }

    private torneTec.SignalEditor.ViewLibrary.IHelpAccess helpAdapter = null;
    public torneTec.SignalEditor.ViewLibrary.IHelpAccess HelpAccess
    {
      get
      {
        if (helpAdapter == null)
        {
          helpAdapter = new HelpAdapter();
        }
        return helpAdapter;
      }
    }
  }
}
