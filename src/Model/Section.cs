using Scada.Web.Plugins.PlgElasticReport.Builder.Config;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Model;

/// <summary>
/// Represents a document section.
/// <para>Представляет раздел документа.</para>
/// </summary>
public class Section
{
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public Section()
    {
        // Parameterless form gives empty options and a bordered table.
        Options = new SectionOptions();
        Table = new Table();
    }
    
    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public Section(SectionConfig sectionConfig)
    {
        if (sectionConfig == null)
            throw new ArgumentNullException(nameof(sectionConfig));
        if (sectionConfig.BaseDataOptions == null)
            throw new ArgumentException("Data options must not be null.", nameof(sectionConfig));
        if (sectionConfig.BaseSectionOptions == null)
            throw new ArgumentException("Section options must not be null.", nameof(sectionConfig));
        
        // Throws from here on invalid data options before any state is set.
        sectionConfig.BaseDataOptions.Validate();
        // Options are shared with the config object; changes made through either one are visible
        // in both.
        Options = sectionConfig.BaseSectionOptions;
        Table = new Table();

        // Only a table root element changes the border; any other root keeps the default border,
        // which is on.
        if (sectionConfig.RootElement is TableConfig tableConfig)
            Table.Border = tableConfig.Border;
    }
    
    
    /// <summary>
    /// Gets the section options.
    /// </summary>
    public SectionOptions Options { get; }
    /// <summary>
    /// Gets the table.
    /// </summary>
    public Table Table { get; }
}
