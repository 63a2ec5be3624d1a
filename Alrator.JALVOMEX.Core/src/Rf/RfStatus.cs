/*
 * Result codes numbered from zero in declared order, so RF_RESULT_OK is 0 and any reordering
 * shifts the values.
 */
namespace Alrator.JALVOMEX.Core.Rf
{
    public enum RfStatus
    {
        RF_RESULT_OK,
        RF_RESULT_IDLE,
        RF_RESULT_WAIT,
        RF_RESULT_TIMEOUT,
        RF_RESULT_BREAK,
        RF_RESULT_INVALID_PARAMETER,
        RF_RESULT_BUSY,
        RF_RESULT_ERROR,
        RF_RESULT_DISCONNECTED
    }
}
