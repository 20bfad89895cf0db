/*
 * Supplies the ERP parameter select lists as a single model.
 */
namespace AlvoDex.Business.Abstract
{
    using Model.LogoModel;

    public interface IParameterService
    {
        ErpParameterSelectListModel selectErpParameterSelectList();
    }
}
