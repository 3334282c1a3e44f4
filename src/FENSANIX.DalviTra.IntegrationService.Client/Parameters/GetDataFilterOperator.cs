/*
 * Names seven comparison operators, valued 0 to 6 in declaration order.
 */
namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    public enum GetDataFilterOperator
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        In
    }
}
