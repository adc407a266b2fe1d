// Stand-in for MokiaTownsman's part of the game world: the store and its till, whose PAY buys what
// was rung up when the player's money covers it, and its placeholder bundle (blank art).
using HutongGames.PlayMaker;
using UnityEngine;
using static StandIn.World;

namespace StandIn
{
    static class MokiaWorld
    {
        internal static void Register() => Bundle("mokiatownsman.unity3d", () => new Object[]
        {
            Prefab("phone").Mesh("phone").Box(0.2f),
            Prefab("phoneHolder").Mesh("holder"),
        });

        internal static void Build()
        {
            Node("STORE/LOD/ActivateStore", V(-1552, 5, 1181));
            FsmFloat Money() => FsmVariables.GlobalVariables.GetFsmFloat("PlayerMoney");
            Node("STORE/StoreCashRegister/Register", V(-1551, 5.5f, 1180)).Fsm(("PriceTotal", 0f))
                .State("Idle", null)
                .State("Wait", null, "PURCHASE")
                .State("Pay", f => { if (Money().Value >= f.GetFsmFloat("PriceTotal").Value) f.Event("CASH"); }, "PAY")
                .State("Purchase", f => { Money().Value -= f.GetFsmFloat("PriceTotal").Value; f.GetFsmFloat("PriceTotal").Value = 0; }, "CASH");
        }
    }
}
