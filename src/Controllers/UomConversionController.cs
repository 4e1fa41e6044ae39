using Microsoft.AspNetCore.Mvc;
using PharmaCommon.Data;
using PharmaCommon.Models.Setting;

namespace PharmaCommon.Controllers
{
    [Route("api/[controller]/[action]")]
    [ApiController]
    public class UomConversionController : ControllerBase
    {
        private readonly ApplicationDbContext context;

        public UomConversionController(ApplicationDbContext context)
        {
            this.context = context;
        }

        [HttpPost]
        public async Task<ActionResult<UomConversion>> UomConversionCreateUpdate(UomConversion model)
        {
            if (model.Id == null)
                context.UomConversions.Add(model);
            else
                context.UomConversions.Update(model);
            await context.SaveChangesAsync();
            return model;
        }
    }
}
