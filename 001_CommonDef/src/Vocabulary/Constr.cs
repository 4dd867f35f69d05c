using System;

namespace CommonDefLibrary
{
    // sizes of a device's memories and rate tables
    public enum Constr
    {
        NUM_PREC_MEM = 10,
        NUM_LIVE_MEM = 6,
        NUM_SR = 20,
        NUM_FS = 20
    }

    // order of the aux pin counts in a device description
    public enum LIBORDER
    {
        NUM_AUX_AD,
        NUM_AUX_IN,
        NUM_AUX_OUT
    }

    public enum Connection
    {
        TCP_IP_DIMADD = 4
    }
}
