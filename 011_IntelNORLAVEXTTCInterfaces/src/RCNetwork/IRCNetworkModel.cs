/*
 * Describes an RC network model that holds resistor and capacitor values with their names and can
 * be turned into an IRCCircuit.
 */
namespace Intel.NORLAVEX.TTC.Interfaces.RCNetwork
{
    public interface IRCNetworkModel
    {
        double[] Resistors { get; set; }
        double[] Capacitors { get; set; }
        string[] ResistorNames { get; }
        string[] CapacitorNames { get; }

        IRCCircuit ToCircuit();
    }
}
