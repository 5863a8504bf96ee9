/*
 * Lets a PropertyGrid offer the network connections as a closed drop-down and turn a chosen name
 * back into a connection. Each call builds a new NetworkConnections, so the list shows the
 * adapters found when the drop-down opens, and a chosen name is looked up again in a fresh list
 * rather than in the one shown.
 */
namespace NEM
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using NEM.Networking_Classes;

    /// <summary>
    /// Gives the property grid a drop-down of the network connections found, and turns the chosen
    /// name back into that NetworkConnection with its WMI object.
    /// </summary>
    public class NetworkCardConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means the grid offers only the listed connections; any typed text still
            // passes through ConvertFrom.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new NetworkConnections().Connections);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The name must match exactly. A name that is no longer among the connections
                // gives null, not an exception, and where two connections share a name the first
                // one found is returned.
                return new NetworkConnections().Connections.FirstOrDefault(lvConnection => lvConnection.Name == (string)value);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
