/*
 * Defines string keys for three signal editor features: license present, read-only signal handling
 * and full signal handling.
 */
namespace torneTec.SignalEditor
{
  class FeatureDefinitionConstants
  {
    public const string Feature_SignalEditorLicensePresent = "SignalEditor.SignalEditorLicensePresent";
    public const string Feature_ReadOnlySignalHandling = "SignalEditor.ReadOnlySignalHandling";
    public const string Feature_FullSignalHandling = "SignalEditor.FullSignalHandling";
  }
}
