/*
 * Carries a call's outcome: a Success flag, plus typed Data in the generic form.
 */
namespace Alrator.JALVOMEX.Core;

public class DongleResponse
{
    public bool Success { get; set; }
}

public class DongleResponse<T> : DongleResponse
{
    public T Data { get; set; }
}
