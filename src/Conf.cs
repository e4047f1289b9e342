/*
 * Fourteen lookups, one per config table, each handing the id straight to BaseEntity of that
 * table's row type and returning its result unchanged. Reading and storing the table rows happens
 * in BaseEntity.GetNew, not here.
 */
using entity;
using libs.core;

/// <summary>
/// Lookups of the config tables by id; null for an id the table does not have.
/// </summary>
public static class Conf
{
    /// <summary>
    /// Factory.detial and MasterStore.refresh read fields such as unlock, ctime and icon from the
    /// returned row without checking for null, so the ids they pass must exist in the table.
    /// </summary>
    public static ItemVo item(int id) { return BaseEntity<ItemVo>.GetNew(id); }
    public static BuildVo build(int id) { return BaseEntity<BuildVo>.GetNew(id); }
    public static RoleVo role(int id) { return BaseEntity<RoleVo>.GetNew(id); }
    public static LotlabelVo lotlabel(int id) { return BaseEntity<LotlabelVo>.GetNew(id); }
    public static RolepriceVo roleprice(int id) { return BaseEntity<RolepriceVo>.GetNew(id); }
    public static LevelVo level(int id) { return BaseEntity<LevelVo>.GetNew(id); }
    public static BoatVo boat(int id) { return BaseEntity<BoatVo>.GetNew(id); }
    public static TaskVo task(int id) { return BaseEntity<TaskVo>.GetNew(id); }
    public static VipVo vip(int id) { return BaseEntity<VipVo>.GetNew(id); }
    public static OrderVo order(int id) { return BaseEntity<OrderVo>.GetNew(id); }
    public static StoreVo store(int id) { return BaseEntity<StoreVo>.GetNew(id); }
    public static LotteryVo lottery(int id) { return BaseEntity<LotteryVo>.GetNew(id); }
    public static PayVo pay(int id) { return BaseEntity<PayVo>.GetNew(id); }
    public static CropVo crop(int id) { return BaseEntity<CropVo>.GetNew(id); }
}
