namespace RenraZo.Ayarlar { class _T{} } namespace RenraZo.UretimDepo.SatisFisi { class _T{} }
