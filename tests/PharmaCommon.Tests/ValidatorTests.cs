/*
 * Checks the branching rules of three validators that are built without a database, comparing the
 * messages they return, in order.
 */
using FluentValidation;
using PharmaCommon.Models.Setting;

namespace PharmaCommon.Tests;

public class ValidatorTests
{
    private static List<string> Errors<T>(IValidator<T> validator, T model) =>
        validator.Validate(model).Errors.Select(e => e.ErrorMessage).ToList();

    [Fact]
    public void BranchingRulesOfAlertActionDeviceParameterAndParameter()
    {
        var alertAction = new AlertAction.AlertActionValidator();
        // Only the two device parameter ids and the comparison symbol vary, so each case below
        // trips at most one rule.
        AlertAction Action(long? deviceParameterId, long? deviceCustomParameterId, string symbol) => new()
        {
            AlertId = 1, DeviceParameterId = deviceParameterId, DeviceCustomParameterId = deviceCustomParameterId,
            ComparisonSymbol = symbol, Value = "5", Message = "High", Action = "Mail"
        };
        // Exactly one of DeviceParameterId and DeviceCustomParameterId must be set. Setting
        // neither and setting both each give their own message.
        Assert.Equal(["Device Parameter Or Device Custom Parameter Must Have A Value."], Errors(alertAction, Action(null, null, ">")));
        Assert.Equal(["Only One Of Device Parameter Or Device Custom Parameter Can Have A Value."], Errors(alertAction, Action(1, 2, ">")));
        // The symbol => is rejected even though >= is allowed. The loop then accepts each of the
        // six listed symbols when only the custom parameter id is set.
        Assert.Equal(["Comparison Symbol Must Be One Of The Following: <, >, ==, <=, >=, !="], Errors(alertAction, Action(1, null, "=>")));
        foreach (var symbol in new[] { "<", ">", "==", "<=", ">=", "!=" })
            Assert.Empty(Errors(alertAction, Action(null, 2, symbol)));

        var deviceParameter = new DeviceParameter.DeviceParameterValidator();
        // TopicTypeId 1 requires a publish topic, 2 a subscribe topic, and 3 both, which must then
        // differ. The topic that is not required may be left null.
        DeviceParameter Topics(long topicTypeId, string? publish, string? subscribe) => new()
        {
            Name = "Temperature", DeviceId = 1, ParameterId = 1, UomId = 1, TopicTypeId = topicTypeId,
            PublishTopicName = publish, SubscribeTopicName = subscribe
        };
        Assert.Equal(["Publish Topic Name Is Required"], Errors(deviceParameter, Topics(1, null, null)));
        Assert.Empty(Errors(deviceParameter, Topics(1, "out", null)));
        Assert.Equal(["Subscribe Topic Name Is Required"], Errors(deviceParameter, Topics(2, null, null)));
        Assert.Empty(Errors(deviceParameter, Topics(2, null, "in")));
        Assert.Equal(["Publish Topic Name Is Required", "Subscribe Topic Name Is Required"], Errors(deviceParameter, Topics(3, null, null)));
        Assert.Equal(["Publish And Subscribe Topic Name Must Be Different"], Errors(deviceParameter, Topics(3, "io", "io")));
        Assert.Empty(Errors(deviceParameter, Topics(3, "out", "in")));

        var parameter = new Parameter.ParameterValidator();
        // ParameterTypeId 1 passes without a FromUomId, while ParameterTypeId 2 requires one.
        Assert.Empty(Errors(parameter, new Parameter { Name = "Switch", ParameterTypeId = 1 }));
        Assert.Equal(["From Uom Is Required"], Errors(parameter, new Parameter { Name = "Pressure", ParameterTypeId = 2 }));
        Assert.Empty(Errors(parameter, new Parameter { Name = "Pressure", ParameterTypeId = 2, FromUomId = 1 }));
    }
}
